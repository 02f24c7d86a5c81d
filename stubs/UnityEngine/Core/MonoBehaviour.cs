// Stand-in for UnityEngine's MonoBehaviour (Unity engine is not available here).
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("StartCoroutine: routine is null");
			if (destroyed || go == null || go.isAsset || !go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + (go != null ? go.name : "?") + "' is inactive!");
				return null;
			}
			return Coroutines.Start(this, routine, null);
		}

		public void StopAllCoroutines() { Coroutines.Stop(this, c => true); }
	}
}

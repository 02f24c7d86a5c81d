/*
 * Base component for game objects: it fills in a missing id, loads config once a GameScene is
 * loaded, runs OnUpdate only in certain input frames, and handles pooling by toggling the
 * GameObject active. Config is read lazily from a table key and a section key built from the id
 * and a level.
 */
using UnityEngine;
using UniRx;
using uFrame.Kernel;
using GartaLin.Services;

namespace GartaLin
{
	public class Entity : uFrameComponent, GartaLin.Classes.Pool.IPoolable
	{
		// Main id of TABLE.csv config
		public string id;

		// Unique id (already set in scene)
		public string guid;
		
		protected IniSectionAccessor _config;
		
		private InputService inputService;

		public IniSectionAccessor config
		{
			get
			{
				if (_config == null)
				{
					// The section is fetched on first use and cached; id tree gives the key
					// tree__0 in the balance table.
					_config = ConfigDatabase.instance.GetSection(GetTableKey(), GetConfigKey());
				}
				return _config;
			}
		}

		public Entity()
		{
		}
		
		public virtual void Awake()
		{
			if (string.IsNullOrEmpty(id))
			{
				// Use id as scene name when id unset
				id = name.Split(' ')[0];
			}

			// Load config when scene loaded
			OnEvent<SceneLoaderEvent>().Where(x => x.State == SceneState.Loaded && x.SceneRoot is GameScene)
				.Subscribe(x =>
				{
					OnSceneLoaded();
				});
			
			// If Entity was created after scene loaded, run this now.
			if (uFrameKernel.IsKernelLoaded)
			{
				foreach (IScene scene in uFrameKernel.Container.Resolve<SceneManagementService>().LoadedScenes)
				{
					if (scene is GameScene)
					{
						OnSceneLoaded();
						break;
					}
				}
			}
		}

		public virtual void OnSceneLoaded()
		{
			LoadConfig();
		}
		
		public override void KernelLoaded()
		{
			base.KernelLoaded();
			inputService = uFrameKernel.Container.Resolve<InputService>();
		}

		public virtual void Update()
		{
			if (IsNeedUpdate())
			{
				OnUpdate();
			}
		}

		public virtual bool IsNeedUpdate()
		{
			// Updates run only once the kernel and input service are ready, and only while no
			// input frame is set or the frame is one of the four named here.
			return uFrameKernel.IsKernelLoaded && inputService != null && 
			       (inputService.GetCurrentFrame() == null 
			       || inputService.GetCurrentFrame() == "pre-win" 
			       || inputService.GetCurrentFrame() == "ui-win-panel" 
			       || inputService.GetCurrentFrame() == "cutscene" );
		}

		public virtual void OnUpdate()
		{
		}

		public virtual string GetConfigKey(int overrideLevel = -1)
		{
			return id + "__" + (overrideLevel < 0 ? "0" : overrideLevel.ToString());
		}
		
		public virtual string GetTableKey()
		{
			return "balance";
		}

		// Load Entity config from 'balance' table by default
		public virtual void LoadConfig()
		{
		}
		
		public virtual void OnPoolRelease()
		{
			gameObject.SetActive(false);
		}

		public virtual void OnPoolFetch()
		{
			gameObject.SetActive(true);
		}

		public virtual string GetPoolName()
		{
			return name;
		}
	}
}

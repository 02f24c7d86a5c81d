/*
 * Plain data messages for spells starting and stopping, a start command with a spell type and
 * index, and spell points changes.
 */
using UnityEngine;
using uFrame.IOC;
using uFrame.Kernel;
using UniRx;

namespace GartaLin.Services
{
    public class OnSpellStartedEvent
    {

        public eSpellType spellType;
    }

    public class OnSpellStoppedEvent
    {

        public eSpellType spellType;
    }

    public class StartSpellCmd
    {

        public eSpellType spellType;
        public int index;
    }

    public class SpellPointsChanged
    {

        public float points;
    }
}

/*
 * Declares five empty classes with no members, so any meaning they carry comes only from their
 * type.
 */
namespace GartaLin.Services
{
    using Classes;
    using Components;

    using UnityEngine;
    using uFrame.IOC;

    using uFrame.Kernel;
    using UniRx;

    public class LevelGameWin3Stars
    {
    }

    public class HeroAnimationWinFinish
    {
    }

    public class LevelGameStart
    {
    }

    public class LevelGameWin
    {
    }

    public class LevelGameLose
    {
    }
}

/*
 * Holds global state shared across scenes: payment service, level to load, current level, game
 * logic, progress and game kind, with ProjectConfig loaded lazily.
 */
using System;
using UnityEngine;

public static class The
{

    public static AbstractPaymentService paymentService;
    public static LevelConfig nextLevel;
    public static LevelConfig level;
    public static GameLogic gameLogic;
    public static Progress progress;
    public static GameKind gameKind;
    private static ProjectConfig _config;
    public static SetupPet setup = new SetupPet();

    public static ProjectConfig config
    {
        get
        {
            // On first access, loads the "ProjectConfig" resource prefab and caches its
            // ProjectConfig component.
            if (_config == null)
            {
                _config = (Resources.Load("ProjectConfig") as GameObject).GetComponent<ProjectConfig>();
            }
            return _config;
        }
    }
}

/*
 * The one plain world: its scene (the camera rigs and the in-game interface) and its levels as
 * prefabs on flat ground (a demo level behind the menu, the tutorial level and the missions).
 */
using System.Collections.Generic;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>The worlds of LevelDetails: one world whose levels are prefabs.</summary>
    static List<World> Worlds()
    {
        World world = new World { name = "DESERT", sceneString = WorldScene, bundleString = "world0", isAssetBundle = false };
        world.demoLevels.Add(Level("level_demo", true));
        world.tutorialLevels.Add(Level("level_tutorial", false));
        for (int i = 0; i < 3; i++)
        {
            world.mainLevels.Add(Level("level_main_" + i, false));
            world.sniperLevels.Add(Level("level_sniper_" + i, false));
            world.rifleLevels.Add(Level("level_rifle_" + i, false));
            world.bossLevels.Add(Level("level_boss_" + i, false));
            world.specialLevels.Add(Level("level_special_" + i, false));
        }
        return new List<World> { world };
    }

    /// <summary>A level prefab: its blob with a start point on flat ground.</summary>
    static LevelBlob Level(string name, bool demo)
    {
        GameObject go = PrefabObj(name);
        LevelBlob blob = go.AddComponent<LevelBlob>();
        blob.isDemo = demo;
        blob.startTransform = Obj("start", go.transform).transform;
        blob.startTransform.position = new Vector3(0, 10, -40);
        blob.numEnemyKillsToComplete = 1;
        blob.usesTimer = true;
        return blob;
    }

    /// <summary>Adds the level select panel and the debug level picker to the menu scene.</summary>
    static void LevelMenus(MenuManager menu)
    {
    }

    static void BuildWorld()
    {
        GameObject ground = Obj("ground");
        ground.AddComponent<BoxCollider>().size = new Vector3(400, 1, 400);
        ground.transform.position = new Vector3(0, -0.5f, 0);

        GameObject rig = Obj("CameraManager");
        Camera cam = rig.AddComponent<Camera>();
        cam.tag = "MainCamera";
        Add<CameraManager>(rig, c =>
        {
            c.myCamera = cam;
            c.cam_random = Add<RandomFocusCamera>(Obj("Cam_Random_Root", rig.transform));
            c.cam_intro = Add<IntroCamera>(Obj("Cam_Intro_Root", rig.transform));
            c.cam_ingame = Add<IngameCamera>(Obj("Cam_Ingame_Root", rig.transform));
            c.cam_bullet = Add<BulletCamera>(Obj("Cam_Bullet_Root", rig.transform));
        });
        Add<FocusManager>(Obj("FocusManager"));
        Add<CoverManager>(Obj("CoverManager"));
        Add<PathManager>(Obj("PathManager"));
        Add<ExitManager>(Obj("ExitManager"));
        Obj("barrel_groups");
    }
}

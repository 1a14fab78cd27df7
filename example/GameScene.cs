using System.Collections.Generic;
using Assets.H.Games.StackEyes.Gameplay.Output;
using Assets.H.Games.StackEyes.Scripts.Gameplay.Game.Player;
using H.Games.StackEyes.Common;
using H.Games.StackEyes.Gameconfig;
using H.Games.StackEyes.Gameplay.Animations;
using H.Games.StackEyes.Gameplay.Common.Math;
using H.Games.StackEyes.Gameplay.Controllers;
using H.Games.StackEyes.Gameplay.Controllers.Misc;
using H.Games.StackEyes.Gameplay.Customizing;
using H.Games.StackEyes.Gameplay.Effects;
using H.Games.StackEyes.Gameplay.Game;
using H.Games.StackEyes.Gameplay.Game.Common;
using H.Games.StackEyes.Gameplay.Game.Level;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack;
using H.Games.StackEyes.Gameplay.Game.Stack.Containers;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using H.Games.StackEyes.Gameplay.Game.Stack.Scalers;
using H.Games.StackEyes.Gameplay.Game.Stack.Spawners;
using H.Games.StackEyes.Gameplay.Input;
using H.Games.StackEyes.Gameplay.Renderers;
using H.Games.StackEyes.Gameplay.Sound;
using H.Games.StackEyes.Gameplay.Tutorial;
using H.Games.StackEyes.Screenshots;
using H.Games.StackEyes.Scripts.Gameplay.Game.Common;
using H.Games.StackEyes.Sound;
using H.Games.StackEyes.Windows;
using UnityEngine;
using UnityEngine.UI;
using static StackEyes.Example.SceneKit;
using LevelTree = H.Games.StackEyes.Gameplay.Game.Level.Tree;

namespace StackEyes.Example
{
    /// <summary>
    /// The game scene and its prefabs, built in code as the engine would load them: every script
    /// placed and wired. Current holds the scene that is loaded now.
    /// </summary>
    public sealed class GameScene
    {
        public static GameScene Current { get; private set; }

        public GameplayController Gameplay;
        public ScoreController Score;
        public StackController Stack;
        public StackHeightController StackHeight;
        public SpawnController Spawn;
        public CurrencySpawner Currency;
        public TutorialController Tutorial;
        public PlayerController Player;
        public JumpController Jump;
        public FearController Fear;
        public EyeTracker Eyes;
        public InputController Input;
        public Camera Camera;
        public Zoomer Zoomer;
        public Follower Follower;
        public ObjectContainer PerfectStars;
        public ObjectContainer Coins;
        public SpriteRenderer Fade;
        public FireworksLauncher[] Launchers;
        public AudioSource GameMusic;
        public AudioSource[] Sounds;
        public Transform GroundView;
        public Transform HighScoreMarker;
        public BestScoreView BestScore;
        public FlyObjectSpawner[] Scenery;
        public LevelTree[] Trees;
        public Showable[] Hidden;
        public Transform Mountains;

        private GameObject playerObject;
        private GameObject cameraObject;
        private SpriteCollectionProvider sprites;
        private ItemScaler scaler;
        private GameObject pools;

        public static void Build()
        {
            Current = new GameScene();
            Current.BuildScene();
        }

        private void BuildScene()
        {
            var game = new GameObject("Game");
            Stack = game.AddComponent<StackController>();
            StackHeight = game.AddComponent<StackHeightController>();
            var freezer = game.AddComponent<StrongStoneFreezer>();
            var stackUp = game.AddComponent<StackUpController>();
            Gameplay = game.AddComponent<GameplayController>();
            Score = game.AddComponent<ScoreController>();
            var save = game.AddComponent<GameSaveController>();
            var endGame = game.AddComponent<EndGameController>();
            var perfect = game.AddComponent<PerfectStackUpController>();
            var destroyer = game.AddComponent<StoneDestroyer>();
            var time = game.AddComponent<TimeController>();
            var pause = game.AddComponent<PauseController>();
            var counter = game.AddComponent<CurrencyCounter>();
            Spawn = game.AddComponent<SpawnController>();
            var spawnerConfig = game.AddComponent<SpawnerCustomConfig>();

            playerObject = new GameObject("Player");
            playerObject.transform.position = new Vector3(0, 0.5f, 0);
            Body(playerObject, RigidbodyType2D.Dynamic, RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezeRotation).gravityScale = 2;
            Box(playerObject, 1, 1);
            Sprite(playerObject);
            var collisionChecker = playerObject.AddComponent<CollisionChecker>();
            Jump = playerObject.AddComponent<JumpController>();
            Player = playerObject.AddComponent<PlayerController>();
            var jumpOver = playerObject.AddComponent<JumpOverController>();
            Fear = playerObject.AddComponent<FearController>();
            var extraJump = playerObject.AddComponent<ExtraJumpController>();
            var eyesObject = Child("Eyes", playerObject, 0, 0.15f);
            Sprite(eyesObject);
            Eyes = eyesObject.AddComponent<EyeTracker>();

            Input = new GameObject("Input").AddComponent<InputController>();

            cameraObject = new GameObject("Camera");
            cameraObject.transform.position = new Vector3(0, 4, -10);
            Camera = cameraObject.AddComponent<Camera>();
            Camera.orthographicSize = 8;
            Follower = cameraObject.AddComponent<Follower>();
            var adjustable = cameraObject.AddComponent<AdjustableCamera>();
            Zoomer = cameraObject.AddComponent<Zoomer>();
            var stackCamera = cameraObject.AddComponent<StackCamera>();
            var sky = cameraObject.AddComponent<SkyColorController>();
            var indicator = new GameObject("StackHeightIndicator").transform;

            var ground = new GameObject("Ground");
            ground.transform.position = new Vector3(0, -0.5f, 0);
            Box(ground, 40, 1);
            GroundView = Child("GroundView", ground).transform;
            Sprite(GroundView.gameObject);

            // Scripts on the game object.
            var stoneTemplate = StoneTemplate("Stone", false);
            BuildStack(game, stackUp, freezer, perfect, destroyer, stoneTemplate);
            var fade = BuildFade();
            Tutorial = BuildTutorial(game, time, fade);
            BuildCoins(game);

            Gameplay.Set("endGameController", endGame).Set("stackHeightController", StackHeight)
                .Set("stackUpController", stackUp).Set("spawnController", Spawn).Set("scoreController", Score)
                .Set("jumpOverController", jumpOver).Set("playerController", Player)
                .Set("currencySpawner", Currency).Set("jumpController", Jump).Set("timeController", time)
                .Set("pauseController", pause).Set("tutorialController", Tutorial);
            Score.Set("maxMultiplayer", 3).Set("bonusMultiplayer", 10).Set("gameSaveController", save);
            endGame.Set("minDuration", 0.5f).Set("minIdleDuration", 3f).Set("input", Input)
                .Set("gameplayController", Gameplay).Set("player", playerObject.transform);
            time.Set("minTimeScale", 0.3f).Set("slowDownStep", 0.05f).Set("speedUpStep", 0.05f);
            counter.Set("gameplayController", Gameplay);

            // The player.
            Jump.Set("jumpVelocity", 12f).Set("extraJumpVelocity", 20f).Set("strongFallVelocity", 15f)
                .Set("softFlyDelay", 0.15f).Set("jumpMultiplier", 2f).Set("softFlyMultiplier", 1.2f)
                .Set("softFallMultiplier", 0.6f).Set("strongFallMultiplier", 5f).Set("input", Input);
            Player.Set("deathForce", 8f).Set("obstacleDeathDelay", 0.3f);
            jumpOver.Set("spawnController", Spawn);
            Fear.Set("minTargetDistance", Value(1, 1, 1)).Set("maxTargetDistance", Value(3, 3, 1)).Set("safeHeight", 1f)
                .Set("spawnController", Spawn).Set("stackController", Stack).Set("stackUpController", stackUp);
            extraJump.Set("jumpController", Jump).Set("scoreController", Score);
            Eyes.Set("center", new Vector3(0, 0.15f, 0)).Set("minRadius", 0.05f).Set("maxRadius", 0.15f)
                .Set("targetOffset", Vector2.zero).Set("minTargetDistance", 0.5f).Set("maxTargetDistance", 8f)
                .Set("velocity", 0.02f).Set("playerController", Player).Set("spawnController", Spawn)
                .Set("stackUpController", stackUp);

            // The camera.
            Follower.Set("targets", new List<Transform> { playerObject.transform }).Set("offset", new Vector3(0, 2, -10))
                .Set("minFollowDistance", 0.01f).Set("distanceRatio", 0.1f);
            Follower.ConstrainTop = true;
            Follower.Top = 4;
            Follower.ConstrainBottom = true;
            Follower.Bottom = 4;
            adjustable.Set("visibleWidth", 9f);
            Zoomer.Set("zoomController", Value(8, 11, 1)).Set("extraZoomController", Value(11, 13, 1))
                .Set("strongFallZoomController", Value(7, 9, 1)).Set("minZoomDifference", 0.01f).Set("zoomRatio", 0.1f);
            stackCamera.Set("stackHeightIndicator", indicator).Set("minStrongFallHeight", 3f)
                .Set("gameplayController", Gameplay).Set("stackController", Stack)
                .Set("stackHeightController", StackHeight).Set("playerController", Player)
                .Set("jumpController", Jump).Set("follower", Follower);
            sky.Set("theCamera", Camera);
            spawnerConfig.Set("zoomer", Zoomer);

            BuildEffects(stackUp);
            BuildScenery(collisionChecker);
            BuildOutput(stoneTemplate);
            BuildSound(endGame);
        }

        private void BuildStack(GameObject game, StackUpController stackUp, StoneFreezer freezer,
                                PerfectStackUpController perfect, StoneDestroyer destroyer, GameObject stoneTemplate)
        {
            StackHeight.Set("groundHeight", 0f).Set("heightMargin", 0.5f).Set("heightTolerance", 0.05f)
                .Set("stoneFreezer", freezer).Set("stackController", Stack).Set("stackUpController", stackUp);
            stackUp.Set("centerX", 0f).Set("stackUpMarginController", Value(0.2f, 0, 1))
                .Set("prevStackUpMarginController", Value(0.2f, 0, 1))
                .Set("playerController", Player).Set("stackController", Stack);
            perfect.Set("centerX", 0f).Set("maxCheckDistance", 1.5f).Set("maxPlayerVelocity", 1f)
                .Set("perfectStackUpMargin", Value(0.3f, 0.2f, 20)).Set("stackController", Stack)
                .Set("playerController", Player);
            destroyer.Set("damageStonesLimit", 2).Set("playerController", Player)
                .Set("stackUpController", stackUp).Set("stackController", Stack);

            var scalers = Child("Scalers", game);
            var ratio = scalers.AddComponent<RatioHoldingScaler>().Set("minScaleController", Value(1, 0.8f, 20))
                .Set("maxScaleController", Value(1, 1, 20)).Set("stackController", Stack);
            var free = scalers.AddComponent<FreeRatioScaler>().Set("minScaleXController", Value(1, 0.7f, 20))
                .Set("maxScaleXController", Value(1, 1, 20)).Set("minScaleYController", Value(1, 1, 1))
                .Set("maxScaleYController", Value(1, 1, 1)).Set("stackController", Stack);
            scaler = scalers.AddComponent<CompoundScaler>().Set("scalers", new[]
            {
                new ScalerEntry { probability = 1, scaler = ratio },
                new ScalerEntry { probability = 1, scaler = free }
            });

            var collections = new SpriteCollection[2];
            for (int i = 0; i < collections.Length; i++)
            {
                collections[i] = new SpriteCollection { Sprites = new Sprite[7] };
                for (int j = 0; j < 7; j++)
                {
                    collections[i].Sprites[j] = new Sprite();
                }
            }
            sprites = Child("Sprites", game).AddComponent<SpriteCollectionProvider>().Set("collection", collections);

            pools = Child("Pools", game);
            var fragileTemplate = StoneTemplate("FragileStone", true);
            var spikyTemplate = ObstacleTemplate("SpikyStone", Obstacle.TypeEnum.SpikyStone);
            var ballTemplate = ObstacleTemplate("Ball", Obstacle.TypeEnum.Ball);

            var spawners = Child("Spawners", game);
            var defaultStones = Spawner<Spawner>(spawners, "DefaultStones", stoneTemplate, Value(5.5f, 7.5f, 1), scaler);
            var continueStones = Spawner<Spawner>(spawners, "ContinueStones", stoneTemplate, Value(4, 4, 1), null);
            var extraStones = Spawner<ExtraSpawner>(spawners, "ExtraStones", StoneTemplate("ExtraStone", false), Value(4, 4, 1), null);
            var slowStones = Spawner<GroupSpawner>(spawners, "SlowStones", stoneTemplate, Value(2.5f, 3.5f, 1), scaler);
            var fragileStones = Spawner<Spawner>(spawners, "FragileStones", fragileTemplate, Value(4.5f, 6.5f, 20), scaler);
            var spikyStones = Spawner<GroupSpawner>(spawners, "SpikyStones", spikyTemplate, Value(4.5f, 7, 1), null);
            var balls = Spawner<GroupSpawner>(spawners, "Balls", ballTemplate, Value(5, 7.5f, 1), null);

            var configs = extraStones.GetComponentsInChildren<SpawnerConfig>();
            extraStones.Set("leftSpawnerConfig", configs[0]).Set("rightSpawnerConfig", configs[1]);
            slowStones.Set("spawnProbability", Value(0.15f, 0.25f, 20)).Set("spawnInterval", Value(3, 2, 20));
            spikyStones.Set("spawnProbability", Value(0.45f, 0.4f, 20)).Set("spawnInterval", Value(0, 0, 1));
            balls.Set("spawnProbability", Value(0.25f, 0.3f, 20)).Set("spawnInterval", Value(0, 0, 1));

            var obstacles = Child("Obstacles", spawners).AddComponent<DominantGroupSpawner>()
                .Set("spawnerConfigs", new SpawnerConfig[0]).Set("mainSpawner", fragileStones)
                .Set("optionalSpawners", new GroupSpawner[] { spikyStones, balls })
                .Set("spawnProbability", Value(0.35f, 0.45f, 20)).Set("spawnInterval", Value(2, 1, 20));
            var all = Child("AllObstacles", spawners).AddComponent<DominantGroupSpawner>()
                .Set("spawnerConfigs", new SpawnerConfig[0]).Set("mainSpawner", defaultStones)
                .Set("optionalSpawners", new GroupSpawner[] { obstacles, slowStones })
                .Set("spawnProbability", Value(1, 1, 1)).Set("spawnInterval", Value(0, 0, 1));

            Spawn.Set("spawnBound", Value(6, 8, 1)).Set("extraStonesCount", 3).Set("obstaclesSpawner", all)
                .Set("continueSpawner", continueStones).Set("extraSpawner", extraStones)
                .Set("stackController", Stack).Set("stackHeightController", StackHeight);
            game.GetComponent<SpawnerCustomConfig>().Set("defaultStonesSpawner", defaultStones)
                .Set("continueSpawner", continueStones).Set("extraSpawner", extraStones)
                .Set("obstaclesSpawner", obstacles).Set("slowStonesSpawner", slowStones)
                .Set("spikyStonesSpawner", spikyStones).Set("ballSpawner", balls).Set("spawnController", Spawn);
        }

        /// <summary>
        /// A spawner with one config for each side, each with a pool of its own.
        /// </summary>
        private T Spawner<T>(GameObject parent, string name, GameObject template, ValueController speed, ItemScaler itemScaler)
            where T : Spawner
        {
            var go = Child(name, parent);
            var configs = new SpawnerConfig[2];
            for (int i = 0; i < 2; i++)
            {
                var pool = Child(name + "Pool" + i, pools).AddComponent<ObjectContainer>()
                    .Set("template", template).Set("size", 12);
                configs[i] = Child(name + (i == 0 ? "Left" : "Right"), go).AddComponent<SpawnerConfig>()
                    .Set("fromRight", i == 1).Set("speedController", Value(speed.FromValue, speed.ToValue, speed.Duration))
                    .Set("container", pool).Set("scaler", itemScaler).Set("spriteCollectionProvider", sprites)
                    .Set("player", playerObject.transform);
            }

            return go.AddComponent<T>().Set("spawnerConfigs", configs);
        }

        private static GameObject StoneTemplate(string name, bool fragile)
        {
            var go = MovingTemplate(name);
            Box(go, 2, 1);
            go.AddComponent<Stone>().Set("maxDamageLevel", 3).Set("maxPerfectDamageLevel", 2).Set("maxExtraDamageLevel", 2);
            var shineObject = Child("Shine", go);
            Sprite(shineObject, 0);
            var star = shineObject.AddComponent<Star>().Set("alphas", new[] { 1f, 0f });
            var shine = go.AddComponent<StoneShine>().Set("interval", Range(0.3f, 0.8f)).Set("duration", Range(0.3f, 0.6f))
                .Set("offset", 8f).Set("shine", star)
                .Set("positions", new[] { new Vector3(-0.6f, 0.2f, 0), new Vector3(0.6f, -0.2f, 0) });
            shine.enabled = false;
            go.AddComponent<RandomSpriteCollectionInitializer>();
            go.AddComponent<TrailRenderer>().startWidth = 0;
            go.AddComponent<RectTrailRenderer>().Set("rectSize", new Vector2(2, 1)).Set("minTrailSpeed", 0.05f)
                .Set("maxChangeAngle", 0.5f).Set("updateFrequency", 0.1f);
            if (fragile)
            {
                go.AddComponent<FragileStone>();
            }

            return go;
        }

        private static GameObject ObstacleTemplate(string name, Obstacle.TypeEnum type)
        {
            var go = MovingTemplate(name);
            if (type == Obstacle.TypeEnum.Ball)
            {
                go.AddComponent<CircleCollider2D>().radius = 0.5f;
                go.AddComponent<TrailRenderer>();
                go.AddComponent<AxisTrailRenderer>().Set("axis", Vector3.right).Set("ignoreDirection", true)
                    .Set("minTrailSpeed", 0.01f).Set("errorTolerance", 0.1f);
            }
            else
            {
                Box(go, 1, 1);
            }

            go.AddComponent<Obstacle>().Set("type", type);
            go.AddComponent<RandomSpriteInitializer>().Set("sprites", new[] { new Sprite(), new Sprite() });

            return go;
        }

        private static GameObject MovingTemplate(string name)
        {
            var go = Template(name);
            Sprite(go);
            Body(go, RigidbodyType2D.Dynamic, RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation);
            go.AddComponent<Movable>();
            go.AddComponent<Freeable>();
            return go;
        }

        private void BuildCoins(GameObject game)
        {
            var coin = Template("Coin");
            Sprite(coin);
            Body(coin, RigidbodyType2D.Kinematic);
            Box(coin, 0.5f, 0.5f, true);
            coin.AddComponent<CurrencyController>();

            Coins = Child("Coins", game).AddComponent<ObjectContainer>().Set("template", coin).Set("size", 8);
            Currency = Child("CurrencySpawner", game).AddComponent<CurrencySpawner>().Set("offsetHeight", 0.3f)
                .Set("positionRatioController", new RangeController { Min = Value(0, 0, 1), Max = Value(0.5f, 0.8f, 20) })
                .Set("container", Coins).Set("stackController", Stack).Set("spawnController", Spawn)
                .Set("playerController", Player);
        }

        private FadeController BuildFade()
        {
            var go = new GameObject("Fade");
            go.transform.position = new Vector3(0, 0, -5);
            Fade = Sprite(go, 0);
            Fade.color = new Color(0, 0, 0, 0);
            return go.AddComponent<FadeController>().Set("maxFadeAlpha", 0.6f).Set("fadeInStep", 0.05f).Set("fadeOutStep", 0.05f);
        }

        private TutorialController BuildTutorial(GameObject game, TimeController time, FadeController fade)
        {
            var go = Child("Tutorial", game);
            go.AddComponent<Animator>();
            var tutorial = go.AddComponent<TutorialController>();
            tutorial.Set("textOffset", new Vector3(0, 1.5f, 0)).Set("continueTextOffset", new Vector3(0, 1, 0))
                .Set("circleBound", Value(3, 4, 20)).Set("timeController", time).Set("fadeController", fade)
                .Set("jumpController", Jump).Set("spawnController", Spawn).Set("playerController", Player)
                .Set("stackController", Stack);

            string[] parts = { "strongFall", "softFall", "strongFallForbidden", "continue" };
            string[] texts = { "Tap in the air to dive", "Hold to fly over the spikes", "Do not dive on a cracked stone", "Tap to go on" };
            for (int i = 0; i < parts.Length; i++)
            {
                tutorial.Set(parts[i] + "Circle", Sprite(Child(parts[i] + "Circle", go)));
                var text = Child(parts[i] + "Text", go).AddComponent<TextMesh>();
                text.text = texts[i];
                tutorial.Set(parts[i] + "Text", text);
            }

            return tutorial;
        }

        private void BuildEffects(StackUpController stackUp)
        {
            var effects = new GameObject("Effects");
            Launchers = new FireworksLauncher[3];
            for (int i = 0; i < Launchers.Length; i++)
            {
                Launchers[i] = Child("Fireworks" + i, effects).AddComponent<FireworksLauncher>()
                    .Set("template", EffectTemplate("Firework")).Set("delay", 0.1f).Set("interval", 0.1f)
                    .Set("offsets", new[] { new Vector3(-1, 2, 0), new Vector3(1, 2.5f, 0), new Vector3(0, 3, 0) });
            }

            var player = playerObject.transform;
            effects.AddComponent<PerfectFireworksController>().Set("player", player).Set("gameplayController", Gameplay)
                .Set("fireworksLaunchers", new[] { Launchers[0] });
            effects.AddComponent<ExtraFireworksController>().Set("player", player).Set("jumpController", Jump)
                .Set("fireworksLaunchers", new[] { Launchers[1] });
            effects.AddComponent<HighScoreFireworksController>().Set("player", player).Set("scoreController", Score)
                .Set("fireworksLaunchers", new[] { Launchers[2] });
            effects.AddComponent<CurrencyFlash>().Set("template", EffectTemplate("Flash")).Set("delay", 0.1f)
                .Set("offset", Vector3.zero).Set("currencySpawner", Currency);
            effects.AddComponent<PlayerHitController>().Set("template", EffectTemplate("Hit")).Set("player", Player);
            effects.AddComponent<PlayerLandingController>().Set("template", EffectTemplate("Smoke")).Set("delay", 0f)
                .Set("allowedLandingTypes", new[] { JumpController.StateEnum.SimpleFalling, JumpController.StateEnum.SoftFalling, JumpController.StateEnum.StrongFalling })
                .Set("player", Player);
            effects.AddComponent<GroundShaker>().Set("minShakeHeight", 2f).Set("shakeStrength", 0.1f)
                .Set("duration", 0.3f).Set("interval", 0.05f).Set("shaker", GroundView)
                .Set("jumpController", Jump).Set("stackHeightController", StackHeight);
        }

        private static GameObject EffectTemplate(string name)
        {
            var go = Template(name);
            Sprite(go);
            return go;
        }

        private void BuildScenery(CollisionChecker collisionChecker)
        {
            var scenery = new GameObject("Scenery");
            var target = cameraObject.transform;

            FlyObjectSpawner Fly(string name, bool trail)
            {
                var template = Template(name);
                Sprite(template);
                template.AddComponent<FlyObject>();
                if (trail)
                {
                    template.AddComponent<TrailRenderer>();
                    template.AddComponent<AxisTrailRenderer>().Set("axis", Vector3.right).Set("ignoreDirection", true)
                        .Set("minTrailSpeed", 0.004f).Set("errorTolerance", 0.1f);
                }

                var spawner = Child(name + "s", scenery).AddComponent<FlyObjectSpawner>();
                spawner.SpawnArea = new Rect(-8, 0, 16, 10);
                return spawner.Set("spacing", Range(1.5f, 3)).Set("scale", Range(0.8f, 1.2f))
                    .Set("velocity", Range(0.3f, 0.8f)).Set("flipProbability", 0.5f).Set("spawnOffsetY", -4f)
                    .Set("activeOffsetY", 20f).Set("templates", new[] { template }).Set("target", target);
            }

            Scenery = new[] { Fly("Cloud", false), Fly("StratoCloud", false), Fly("Plane", true), Fly("Planet", false), Fly("Satellite", false) };
            scenery.AddComponent<CloudsSpawner>().Set("normalCloudsSpawner", Scenery[0]).Set("stratoCloudsSpawner", Scenery[1]);
            scenery.AddComponent<PlanesSpawner>().Set("spawners", new[] { Scenery[2] });
            scenery.AddComponent<PlanetsSpawner>().Set("spawners", new[] { Scenery[3] });
            scenery.AddComponent<SatelitesSpawner>().Set("spawners", new[] { Scenery[4] });

            var star = Template("Star");
            Sprite(star, 0);
            star.AddComponent<Star>().Set("alphas", new[] { 1f, 0.3f, 1f, 0f });
            Child("Stars", scenery).AddComponent<StarSpawner>().Set("numOfStars", 5).Set("spawnInterval", 0.3f)
                .Set("scale", Range(0.2f, 0.5f)).Set("showDuration", Range(0.5f, 1)).Set("spawnArea", new Rect(-4, -6, 8, 12))
                .Set("minSpawnHeight", 6f).Set("spawnOffset", 2f).Set("template", star).Set("target", target);

            Trees = new LevelTree[2];
            for (int i = 0; i < Trees.Length; i++)
            {
                var tree = Child("Tree" + i, GroundView.gameObject, i == 0 ? -9 : 9, 2.05f);
                Sprite(tree);
                Body(tree, RigidbodyType2D.Kinematic);
                Box(tree, 1, 3, true);
                Trees[i] = tree.AddComponent<LevelTree>();
            }

            var hidden = Child("HiddenObjects", scenery);
            hidden.AddComponent<HiddenObjectsContorller>().Set("playerCollisionChecker", collisionChecker);
            Hidden = new Showable[2];
            for (int i = 0; i < Hidden.Length; i++)
            {
                var flower = Child("Flower" + i, hidden, i == 0 ? -1.5f : 2, 0.2f);
                Sprite(flower);
                Hidden[i] = flower.AddComponent<Showable>().Set("showDuration", 0.5f);
            }

            var mountains = Child("Mountains", scenery, 0, 2);
            Sprite(mountains);
            mountains.AddComponent<HeightFollower>().Set("source", target).Set("endSourceHeight", 40f).Set("endTargetHeight", 20f);
            Mountains = mountains.transform;
            var tiles = Child("GroundTiles", scenery, 0, -0.5f);
            Sprite(tiles);
            tiles.AddComponent<HorizontalFollower>().Set("target", target).Set("width", 5f);
        }

        private void BuildOutput(GameObject stoneTemplate)
        {
            var marker = new GameObject("HighScoreMarker");
            Sprite(marker);
            marker.AddComponent<HighscoreDisplay>().Set("moveDuration", 0.3f).Set("stoneTemplate", stoneTemplate)
                .Set("scoreController", Score).Set("stackHeightController", StackHeight);
            HighScoreMarker = marker.transform;

            var starTemplate = Template("PerfectStar");
            starTemplate.AddComponent<Animator>();
            starTemplate.AddComponent<PerfectStar>().Set("offset", new Vector3(0.5f, 0, 0))
                .Set("text", Child("Text", starTemplate).AddComponent<TextMesh>());
            var display = new GameObject("PerfectStars");
            PerfectStars = Child("Pool", display).AddComponent<ObjectContainer>().Set("template", starTemplate).Set("size", 5);
            display.AddComponent<PerfectStackUpDisplay>().Set("scoreController", Score).Set("stackController", Stack)
                .Set("container", PerfectStars);

            var best = new GameObject("BestScore");
            BestScore = best.AddComponent<BestScoreView>().Set("scoreField", best.AddComponent<Text>());

            var screenshots = new GameObject("ScreenshotMaker");
            screenshots.AddComponent<ScreenshotMaker>().Set("theCamera", Camera).Set("planeDistance", 1f)
                .Set("canvases", new Canvas[0]);
        }

        private void BuildSound(EndGameController endGame)
        {
            var sound = new GameObject("Sound");
            string[] names = { "stack-up", "wrong stack-up", "obstacle hit", "spiky stone hit", "ball hit", "fragile crash", "firework" };
            var sources = new AudioSource[names.Length];
            for (int i = 0; i < sources.Length; i++)
            {
                sources[i] = Child(names[i], sound).AddComponent<AudioSource>();
            }
            Sounds = sources;
            sound.AddComponent<SoundEffectsController>().Set("stackUpSound", sources[0]).Set("wrongStackUpSound", sources[1])
                .Set("obstacleHitSound", sources[2]).Set("spikyStoneHitSound", sources[3]).Set("ballHitSound", sources[4])
                .Set("fragileCrashSound", sources[5]).Set("fireworkSound", sources[6]).Set("gameplayController", Gameplay)
                .Set("fireworksLaunchers", Launchers);

            GameMusic = Child("GameMusic", sound).AddComponent<AudioSource>();
            GameMusic.volume = 0;
            var menuMusic = Child("MenuMusic", sound).AddComponent<AudioSource>();
            var music = sound.AddComponent<MusicController>().Set("gameSource", GameMusic).Set("menuSource", menuMusic)
                .Set("tweenDuration", 0.5f);

            var customizer = new GameObject("GameCustomizer").AddComponent<GameCustomizer>();
            endGame.Set("gameCustomizer", customizer);
            new GameObject("GameState").AddComponent<GameStateController>().Set("font", new Font("Arial"))
                .Set("game", Gameplay).Set("music", music).Set("gameCustomizer", customizer);
        }
    }
}

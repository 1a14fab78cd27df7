/*
 * Drives the game through whole player actions and checks the scene after each, one xUnit test per
 * action. Every test starts a session through Play, either plain or with a config change such as
 * Play.StonesOnly. It then steps the loop with Run, Wait, Until, Stack, TapAt and Die, and reads
 * the results through session.Scene, Time and the pooled objects. After every test, Dispose
 * requires Play.Errors to be empty, so a test fails if anything was recorded there, even when all
 * of its assertions passed.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.H.Games.StackEyes.Gameplay.Output;
using H.Common;
using H.Framework.Windows;
using H.Games.StackEyes.Gameconfig;
using H.Games.StackEyes.Gameplay.Common.Utils;
using H.Games.StackEyes.Gameplay.Game;
using H.Games.StackEyes.Gameplay.Game.Level;
using H.Games.StackEyes.Gameplay.Game.Player;
using H.Games.StackEyes.Gameplay.Game.Stack.Obstacles;
using StackEyes.Example;
using UnityEngine;
using Xunit;

namespace StackEyes.Tests
{
    /// <summary>
    /// One test for each thing a player can do, on the start's scene.
    /// </summary>
    public class GameplayTests : System.IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and calls Dispose after it, so this check runs
        /// once per test. Comparing with the empty string puts the whole recorded text into the
        /// failure message.
        /// </summary>
        public void Dispose()
        {
            Assert.Equal("", Play.Errors.ToString());
        }

        /// <summary>
        /// FindObjectOfType is called on every read, so this always reads the controller of the
        /// current scene, even after a restart has replaced it. The value is a string, which is why
        /// the asserts compare it with quoted numbers.
        /// </summary>
        private static string Hud
        {
            get { return Object.FindObjectOfType<GameplayInterfaceController>().ScoreText.text; }
        }

        [Fact]
        public void StartARun()
        {
            var session = Play.Start();
            var scene = session.Scene;
            // Drawn right after the first start, to be compared with the first draw after a second
            // start at the end of the test.
            var chance = Random.value;

            Assert.True(HCommon.Game.StartScreenShown);
            Assert.Equal("0", Hud);
            Assert.True(scene.GameMusic.isPlaying);
            // Before play, no stone is current, which the stack reports as index -1. The play
            // command makes stone 0 current and starts a jump.
            Assert.Equal(-1, scene.Stack.CurrentIndex);

            session.Run("play");

            Assert.Equal(0, scene.Stack.CurrentIndex);
            Assert.Equal(JumpController.StateEnum.Jumping, scene.Jump.State);
            // The first landing scores 1. Later tests count this point, so one stack-up brings
            // their score to 2.
            Assert.True(session.Until(() => scene.Score.Score == 1));
            Assert.True(scene.Stack.GetStone(0).StackedUp);

            // Each start brings chances of its own.
            Play.Start();
            // Random is a deterministic xorshift128 generator, so this holds only if the second
            // start leaves it in a different state than the first start did at the same point. The
            // same seed with the same draws would repeat the value.
            Assert.NotEqual(chance, Random.value);
        }

        [Fact]
        public void StackAStone()
        {
            var session = Play.Started(Play.StonesOnly);
            var scene = session.Scene;
            var stone = (Stone)session.Coming;

            Assert.True(session.Until(() => Play.TimeToCenter(stone) <= 1));
            // Checked while the stone is still coming: the eyes must be on the stone's side of x,
            // and fear must already be above zero. Unity's Mathf.Sign returns 1 for zero, so a
            // centred pair counts as the positive side.
            Assert.Equal(Mathf.Sign(stone.transform.position.x), Mathf.Sign(scene.Eyes.transform.position.x));
            Assert.True(scene.Fear.FearRatio > 0);

            // Stack lands the coming stone. Afterwards it is centred on x to three decimals, and
            // the score goes from the start's 1 to 2.
            session.Stack();

            Assert.True(stone.StackedUp);
            Assert.Equal(0, stone.transform.position.x, 3);
            Assert.Equal(2, scene.Score.Score);
            Assert.Equal("2", Hud);
            // The stack height is the top of the stone, its centre y plus half its height. For
            // example, a stone centred at 2.5 and 1 high gives a height of 3.
            Assert.Equal(stone.transform.position.y + stone.GetHeight() / 2, scene.StackHeight.Height, 3);
            // The follower's top is kept exactly four units above the stack height.
            Assert.Equal(scene.StackHeight.Height + 4, scene.Follower.Top, 3);
            // The stone index and the zoom index both advance to 2, and the stone that is now
            // current is the one coming next.
            Assert.Equal(2, scene.Stack.CurrentIndex);
            Assert.Equal(2, scene.Zoomer.ZoomIndex);
            Assert.Same(scene.Stack.GetCurrentStone(), session.Coming);
        }

        [Fact]
        public void PerfectStackUps()
        {
            var session = Play.Started(c =>
            {
                Play.StonesOnly(c);
                c.DisableEasyStackUp = true;
                c.MaxPerfectMultiplier = 5;
            });
            var scene = session.Scene;
            var fireworks = 0;
            scene.Launchers[0].OnFireworkLaunched += () => fireworks++;
            var multiplier = scene.Score.Multiplier;
            var score = scene.Score.Score;

            // Resetting the count after the stack drops any launches made during the stack-up, so
            // only the three fireworks from the half-second wait are counted.
            var stone = session.Stack(1.1f);
            fireworks = 0;

            Assert.True(stone.ShouldStackUpPerfectly);
            Assert.Equal(multiplier + 1, scene.Score.Multiplier);
            // A perfect stack-up raises the multiplier by one and adds the raised multiplier to
            // the score. For example, multiplier 1 and score 1 become multiplier 2 and score 3.
            Assert.Equal(score + multiplier + 1, scene.Score.Score);
            Assert.True(stone.GetComponent<StoneShine>().enabled);
            Assert.True(session.Until(() => stone.GetComponentsInChildren<Star>()[0].State == Star.StateEnum.Visible, 1));
            session.Wait(0.5f);
            Assert.Equal(3, fireworks);
            // Some pooled perfect star, not necessarily the first, must show "x" followed by the
            // new multiplier, so every index of the pool is searched.
            Assert.Contains(Enumerable.Range(0, scene.PerfectStars.GetSize()),
                            i => scene.PerfectStars.Get(i).GetComponentsInChildren<TextMesh>()[0].text == "x" + (multiplier + 1));
        }

        [Fact]
        public void BonusRound()
        {
            var session = Play.Started(c =>
            {
                Play.StonesOnly(c);
                c.DisableEasyStackUp = true;
            });
            var scene = session.Scene;
            var fireworks = 0;
            scene.Launchers[1].OnFireworkLaunched += () => fireworks++;

            session.Stack(1.1f);
            var score = scene.Score.Score;

            // Here the multiplier cap keeps its default, and one perfect stack-up is enough to
            // reach it.
            Assert.True(scene.Score.MaxMultiplierReached);
            session.Wait(0.2f);
            // Reaching the cap slows time within 0.2 seconds, and three extra stones appear under
            // the gameplay object.
            Assert.True(Time.timeScale < 1);
            var extras = scene.Gameplay.GetComponentsInChildren<Stone>().Where(s => s.Extra).ToArray();
            Assert.Equal(3, extras.Length);

            // Tapping the coming object starts the extra jump. This changes the zoom mode, lifts
            // the follower's top constraint and widens the camera beyond 10.5.
            session.TapAt(session.Coming, 1);

            Assert.Equal(JumpController.StateEnum.ExtraJumping, scene.Jump.State);
            Assert.Equal(Zoomer.ZoomModeEnum.ExtraJump, scene.Zoomer.ZoomMode);
            Assert.False(scene.Follower.ConstrainTop);
            Assert.True(session.Until(() => scene.Camera.orthographicSize > 10.5f, 1));
            Assert.True(session.Until(() => scene.Score.Score > score));
            // The three extras together add exactly 10. By the time the score rises, time is back
            // at scale 1 and launcher 1 has fired three times.
            Assert.Equal(score + 10, scene.Score.Score);
            Assert.Equal(1, Time.timeScale);
            Assert.Equal(3, fireworks);
            Assert.All(extras, s => Assert.True(s.StackedUp));
            // The final stack height is half a unit above the centre of the highest extra stone,
            // checked to two decimals.
            Assert.Equal(extras.Max(s => s.transform.position.y) + 0.5f, scene.StackHeight.Height, 2);

            Assert.True(session.Until(() => scene.Jump.State == JumpController.StateEnum.Standing));
            Assert.Equal(Zoomer.ZoomModeEnum.Default, scene.Zoomer.ZoomMode);
            Assert.True(scene.Follower.ConstrainTop);
            session.Die();
            // Death drops the zoom index to 0 at once, and three seconds later the camera's
            // orthographic size has settled back at 8.
            Assert.Equal(0, scene.Zoomer.ZoomIndex);
            session.Wait(3);
            Assert.Equal(8, scene.Camera.orthographicSize, 2);
        }

        [Fact]
        public void Obstacles()
        {
            // Maps each kind's name to the config change meant to make that kind come first.
            // FragileStones passes null as the kept list, and SlowStones turns obstacles off and
            // raises the slow stones' probability multiplier instead.
            var kinds = new Dictionary<string, System.Action<StackEyesCustomConfig>>
            {
                { "SpikyStones", c => Play.ObstaclesOnly(c, c.SpikyStones) },
                { "Balls", c => Play.ObstaclesOnly(c, c.Balls) },
                { "FragileStones", c => Play.ObstaclesOnly(c, null) },
                { "SlowStones", c => { c.Obstacles.Disabled = true; c.SlowStones.ProbabilityMultiplier = 10; } }
            };
            foreach (var kind in kinds)
            {
                // Each entry gets a fresh session, and Session.Kind of its first coming object
                // must equal the entry's name.
                Assert.Equal(kind.Key, Session.Kind(Play.Started(kind.Value).Coming));
            }

            var session = Play.Started(kinds["SpikyStones"]);
            var scene = session.Scene;
            var spike = session.Coming;
            Assert.Equal(Obstacle.TypeEnum.SpikyStone, spike.Type);

            // Pressing when the spiky stone is at most 0.6 from the centre gives a soft flight.
            // Release comes only after the spike has passed, and the player must still be alive.
            Assert.True(session.Until(() => Play.TimeToCenter(spike) <= 0.6f));
            session.Run("press");
            Assert.True(session.Until(() => scene.Jump.State == JumpController.StateEnum.SoftFlying, 0.5f));
            Assert.True(session.Until(() => session.Coming != spike));
            session.Run("release");
            Assert.False(scene.Player.Dead);

            Obstacle hit = null;
            // Subscribed before dying, so the obstacle that kills the player is known. The player
            // must bounce away from it on x, and the pooled hit effect must be active.
            scene.Player.OnCollided += o => hit = o;
            session.Die();
            Assert.Equal(-Mathf.Sign(hit.transform.position.x), Mathf.Sign(scene.Player.GetComponent<Rigidbody2D>().velocity.x));
            Assert.True(GameObject.Find("Hit(Clone)").activeSelf);
        }

        [Fact]
        public void StrongFall()
        {
            var session = Play.Started(Play.StonesOnly);
            var scene = session.Scene;
            var lowest = scene.Stack.GetStone(0);
            session.Stack();
            var stone = session.Coming;

            // Tapping at 0.6 and waiting for the stone to stop on x, then pressing, starts a
            // strong fall onto the stone.
            session.TapAt(stone, 0.6f);
            Assert.True(session.Until(() => stone.GetComponent<Rigidbody2D>().velocity.x == 0));
            session.Run("press");

            Assert.Equal(JumpController.StateEnum.StrongFalling, scene.Jump.State);
            Assert.Equal(Zoomer.ZoomModeEnum.StrongFall, scene.Zoomer.ZoomMode);
            // The strong fall adds one point to the 2 the start and one stack-up gave. The lowest
            // stone switches to its second sprite, and the ground view moves off zero within 0.2
            // seconds.
            Assert.True(session.Until(() => scene.Score.Score == 3));
            Assert.Same(lowest.GetSpriteCollection().Sprites[1], lowest.GetComponent<SpriteRenderer>().sprite);
            Assert.True(session.Until(() => scene.GroundView.localPosition != Vector3.zero, 0.2f));

            // Once its pool comes round, the damaged stone comes again whole.
            session.Run("release");
            while (session.Coming != lowest)
            {
                session.Stack();
            }
            Assert.Same(lowest.GetSpriteCollection().Sprites[0], lowest.GetComponent<SpriteRenderer>().sprite);

            // A strong fall onto a fragile stone kills the player and leaves the stone inactive.
            session = Play.Started(c => Play.ObstaclesOnly(c, null));
            scene = session.Scene;
            var fragile = session.Coming;
            session.TapAt(fragile, 0.6f);
            Assert.True(session.Until(() => fragile.GetComponent<Rigidbody2D>().velocity.x == 0));
            session.Run("press");
            Assert.True(session.Until(() => scene.Player.Dead));
            Assert.False(fragile.gameObject.activeSelf);
        }

        [Fact]
        public void DeathAndTheEndOfARun()
        {
            // Runs twice: once with a tap at 0.9 that makes a wrong stack-up, and once with the
            // player left idle until the stone kills it. Both runs must store the run's score as
            // the best score.
            foreach (var idle in new[] { false, true })
            {
                var session = Play.Started(c =>
                {
                    Play.StonesOnly(c);
                    c.DisableEasyStackUp = true;
                });
                var scene = session.Scene;
                var lost = 0;
                var wrong = 0;
                HCommon.Game.OnGameplayLost += () => lost++;
                scene.Gameplay.OnWrongStackUp += () => wrong++;

                if (!idle)
                {
                    session.TapAt(session.Coming, 0.9f);
                }
                Assert.True(session.Until(() => scene.Player.Dead));
                // Only the tapped run counts a wrong stack-up.
                Assert.Equal(idle ? 0 : 1, wrong);
                Assert.Equal(scene.Score.Score, BriroVik.Save.GetGameSave<StackEyesSaveData>().GetBestScore());

                if (idle)
                {
                    // When idle, the loss is not reported within 2.5 seconds but is reported
                    // within the following 2, with the player at y 0.5.
                    session.Wait(2.5f);
                    Assert.Equal(0, lost);
                    Assert.True(session.Until(() => lost == 1, 2));
                    Assert.Equal(0.5f, scene.Player.transform.position.y, 2);
                }
                else
                {
                    // After a wrong stack-up, the first tap does not end the run; a second tap
                    // half a second later reports the loss at once.
                    session.Run("tap");
                    session.Wait(0.5f);
                    Assert.Equal(0, lost);
                    session.Run("tap");
                    Assert.Equal(1, lost);
                }
            }
        }

        [Fact]
        public void Continue()
        {
            var session = Play.Started(Play.StonesOnly);
            var scene = session.Scene;
            var dead = session.Coming;
            session.Die();
            session.Wait(0.6f);
            session.Run("tap");

            session.Run("continue");

            // Continuing brings the player back standing half a unit above the stack and removes
            // the stone that killed it. Within 0.1 seconds, continue stones are coming.
            Assert.False(scene.Player.Dead);
            Assert.Equal(JumpController.StateEnum.Standing, scene.Jump.State);
            Assert.Equal(scene.StackHeight.Height + 0.5f, scene.Player.transform.position.y, 3);
            Assert.False(dead.gameObject.activeSelf);
            session.Wait(0.1f);
            Assert.Equal("ContinueStones", Session.Kind(session.Coming));

            var lost = 0;
            HCommon.Game.OnGameplayLost += () => lost++;
            // With this dev switch on, a tap after death continues the run, so the player lives
            // and no loss is reported.
            session.Run("dev Always continue");
            session.Die();
            session.Wait(1);
            session.Run("tap");
            Assert.False(scene.Player.Dead);
            Assert.Equal(0, lost);
        }

        [Fact]
        public void Restart()
        {
            var session = Play.Started(Play.StonesOnly);
            var first = session.Scene;
            // The best score stays hidden on the first run, before any score has been saved.
            Assert.False(first.BestScore.gameObject.activeSelf);
            session.Die();
            session.Wait(1);
            session.Run("tap");

            session.Run("restart");

            // A restart gives the session a new scene whose stack is back at -1, and the old
            // gameplay object compares equal to null. The first run's best of 1 is shown, and a
            // fresh start that keeps the save shows it too.
            Assert.NotSame(first, session.Scene);
            Assert.True(first.Gameplay == null);
            Assert.Equal(-1, session.Scene.Stack.CurrentIndex);
            Assert.True(session.Scene.BestScore.gameObject.activeSelf);
            Assert.Equal("1", session.Scene.BestScore.GetComponent<UnityEngine.UI.Text>().text);
            Assert.Equal("1", Play.Start(keepSave: true).Scene.BestScore.GetComponent<UnityEngine.UI.Text>().text);
        }

        [Fact]
        public void PauseAndResume()
        {
            var session = Play.Started(Play.StonesOnly);
            var stone = session.Coming.transform;
            var x = stone.position.x;

            session.Run("pause");
            session.Wait(1);

            // With timeScale at 0, the stone stays at exactly the same x for a whole second, so
            // the check uses exact equality. After resuming, 0.1 seconds is enough to move it.
            Assert.Equal(0, Time.timeScale);
            Assert.True(Object.FindObjectOfType<WindowPrefabs>().PauseOpen);
            Assert.Equal(x, stone.position.x);

            session.Run("resume");
            session.Wait(0.1f);

            Assert.Equal(1, Time.timeScale);
            Assert.NotEqual(x, stone.position.x);
        }

        [Fact]
        public void Coins()
        {
            var session = Play.Started(c =>
            {
                Play.StonesOnly(c);
                // Both ends of the currency probability range are pinned to 1, and Single then
                // requires exactly one active pooled coin.
                c.CurrencyProbability.FromValue = 1;
                c.CurrencyProbability.ToValue = 1;
            });
            var scene = session.Scene;
            var balance = HCommon.Shop.SoftCurrency;
            var stone = session.Coming.transform;
            var coin = Enumerable.Range(0, scene.Coins.GetSize()).Select(scene.Coins.Get).Single(c => c.activeSelf).transform;
            var offset = coin.position - stone.position;
            session.Wait(0.2f);
            // The coin keeps its x offset from the stone to three decimals over 0.2 seconds, so it
            // travels with the stone.
            Assert.Equal(offset.x, (coin.position - stone.position).x, 3);

            session.Stack();
            session.Wait(0.2f);

            // Stacking collects the coin: one more soft currency, the coin inactive and the pooled
            // flash active.
            Assert.Equal(balance + 1, HCommon.Shop.SoftCurrency);
            Assert.False(coin.gameObject.activeSelf);
            Assert.True(GameObject.Find("Flash(Clone)").activeSelf);

            coin = Enumerable.Range(0, scene.Coins.GetSize()).Select(scene.Coins.Get).Single(c => c.activeSelf).transform;
            session.Die();
            var y = coin.position.y;
            session.Wait(0.5f);
            // After death, the next coin falls more than half a unit within half a second and is
            // not collected.
            Assert.True(coin.position.y < y - 0.5f);
            Assert.Equal(balance + 1, HCommon.Shop.SoftCurrency);
        }

        [Fact]
        public void HighScore()
        {
            var session = Play.Started(Play.StonesOnly);
            session.Stack();
            session.Stack();
            session.Die();
            session.Wait(1);
            session.Run("tap");
            // Start's 1 plus two stack-ups makes 3 the best score. The config edits made here
            // apply to the scene built by the restart.
            var config = (StackEyesCustomConfig)HCommon.Config.GetGameConfig().CustomConfig;
            config.DisableEasyStackUp = true;
            config.MaxPerfectMultiplier = 5;
            session.Run("restart");
            var scene = session.Scene;
            var fireworks = 0;
            scene.Launchers[2].OnFireworkLaunched += () => fireworks++;

            // The marker stands at the best score of 3 before the new run begins.
            Assert.Equal(3, scene.HighScoreMarker.position.y, 3);
            session.Run("play");
            Assert.True(session.Until(() => scene.Score.Score > 0));
            // A perfect stack-up passes the best of 3 on a tower of 2: the marker comes down to the
            // tower and stays there.
            session.Stack(1.1f);
            Assert.Equal(5, scene.Score.Score);
            session.Stack(1.1f);
            session.Wait(0.5f);
            Assert.Equal(3, fireworks);
            Assert.Equal(3, scene.StackHeight.Height, 1);
            // After two perfect stack-ups and the wait, launcher 2 has fired three times, and the
            // marker rests at y 2 below a stack 3 high.
            Assert.Equal(2, scene.HighScoreMarker.position.y, 1);
        }

        [Fact]
        public void Tutorial()
        {
            var session = Play.Started(c => Play.ObstaclesOnly(c, c.SpikyStones));
            var scene = session.Scene;
            var phase = scene.Tutorial.GetComponent<Animator>();
            // The tutorial's animator phase goes 1, 2, 3 through the first spike, and is 8 after a
            // continue.
            Assert.Equal(1, phase.GetInteger("phase"));

            var spike = session.Coming;
            Assert.True(session.Until(() => Play.TimeToCenter(spike) <= 0.6f));
            session.Run("press");
            Assert.Equal(2, phase.GetInteger("phase"));
            session.Wait(0.1f);
            // Pressing during the tutorial slows time and starts the fade. Both are undone within
            // 2 seconds of the release.
            Assert.True(Time.timeScale < 1);
            Assert.True(scene.Fade.color.a > 0);

            Assert.True(session.Until(() => phase.GetInteger("phase") == 3, 1));
            session.Run("release");
            Assert.True(session.Until(() => Time.timeScale == 1 && scene.Fade.color.a == 0, 2));

            session.Die();
            session.Wait(1);
            session.Run("tap");
            session.Run("continue");
            Assert.Equal(8, phase.GetInteger("phase"));
            // The continue circle sits exactly at the player's lower-right corner, half a unit out
            // on each axis.
            var corner = scene.Player.transform.position + new Vector3(0.5f, -0.5f, 0);
            Assert.Equal(corner, GameObject.Find("continueCircle").transform.position);
        }

        [Fact]
        public void Scenery()
        {
            var session = Play.Started(c =>
            {
                Play.StonesOnly(c);
                c.SkyColors[0].Height = 2;
                c.NormalCloudsHeight = new H.Games.StackEyes.Common.FloatRange { Min = 0, Max = 6 };
                c.SatelitesHeight = new H.Games.StackEyes.Common.FloatRange { Min = 8, Max = 12 };
            });
            var scene = session.Scene;
            var sky = session.Scene.Camera;
            var mountains = scene.Mountains.position.y;

            // Expected sky colour: a blend of two blues by the camera's height above 2, over 6
            // units. For example, a camera at y 5 gives t = 0.5. Camera.Render fills its target
            // with this backgroundColor.
            var expected = Color.Lerp(new Color(0.55f, 0.8f, 0.95f), new Color(0.35f, 0.6f, 0.9f), (sky.transform.position.y - 2) / 6);
            Assert.Equal(expected.g, sky.backgroundColor.g, 3);
            Assert.Equal(expected.r, sky.backgroundColor.r, 3);
            // Clouds set between heights 0 and 6 fill scenery 0 at the start. Satellites between 8
            // and 12 leave scenery 4 empty until six stack-ups have raised the view.
            Assert.NotEmpty(scene.Scenery[0].GetComponentsInChildren<FlyObject>());
            Assert.Empty(scene.Scenery[4].GetComponentsInChildren<FlyObject>());
            Assert.All(scene.Hidden, h => Assert.False(h.Hidden));

            var stone = session.Coming;
            Assert.True(session.Until(() => stone.GetComponent<TrailRenderer>().startWidth == 1));
            // TrailRenderer.Record adds a point only after at least 0.1 of movement and keeps at
            // most 64. So more than three points means the stone moved at least 0.3 after its
            // trail began.
            Assert.True(stone.GetComponent<TrailRenderer>().positionCount > 3);
            for (int i = 0; i < 6; i++)
            {
                session.Stack();
            }
            Assert.True(session.Until(() => scene.Scenery[4].GetComponentsInChildren<FlyObject>().Length > 0));
            Assert.True(session.Until(() => Object.FindObjectOfType<StarSpawner>().GetComponentsInChildren<Star>().Any(s => s.State == Star.StateEnum.Visible)));
            Assert.True(scene.Mountains.position.y > mountains);

            // A tree that meets another tree stays up; the player knocked into one fells it.
            var place = scene.Trees[1].transform.position;
            // The world position setter turns this into a local position through the parent's
            // scale, so the tree lands exactly half a unit right of tree 0.
            scene.Trees[1].transform.position = scene.Trees[0].transform.position + Vector3.right * 0.5f;
            session.Wait(0.1f);
            Assert.All(scene.Trees, t => Assert.Equal(RigidbodyType2D.Kinematic, t.GetComponent<Rigidbody2D>().bodyType));
            // Tree 1 is put back before death, so the fall checked next comes from the player and
            // not from the overlap.
            scene.Trees[1].transform.position = place;
            session.Die();
            Assert.True(session.Until(() => scene.Trees.Any(t => t.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic), 5));
            // The ground tiles shift on x within 10 seconds of the death.
            Assert.True(session.Until(() => GameObject.Find("GroundTiles").transform.position.x != 0, 10));
        }

        [Fact]
        public void Screenshots()
        {
            var session = Play.Started();
            var directory = Path.Combine(Directory.GetCurrentDirectory(), "Screenshots");
            // Files with a write time at or after one second before the key press count as written
            // by this test.
            var before = System.DateTime.Now.AddSeconds(-1);

            // K is the only KeyCode, and Input keeps a pressed key down only during the next
            // frame.
            session.Run("key K");

            var written = Directory.GetFiles(directory).Where(f => File.GetLastWriteTime(f) >= before).ToArray();
            // A PNG begins with an 8-byte signature and the IHDR chunk, whose big-endian width and
            // height take bytes 16 to 19 and 20 to 23. Reading the low two bytes of each is enough
            // while both stay below 65536.
            var sizes = written.Select(f => File.ReadAllBytes(f)).Select(png => ((png[18] << 8) | png[19]) + "x" + ((png[22] << 8) | png[23])).OrderBy(s => s);
            // Sorting the "WxH" strings makes the check independent of file order. The repeated
            // size means two of the four files share 1242x2208.
            Assert.Equal(new[] { "1125x2436", "1242x2208", "1242x2208", "2048x2732" }, sizes);
        }

        [Fact]
        public void Sound()
        {
            var session = Play.Start();
            var scene = session.Scene;
            // The music fades in: its volume is below 0.1 at the start and full after 0.6 seconds.
            Assert.True(scene.GameMusic.volume < 0.1f);
            session.Wait(0.6f);
            Assert.Equal(1, scene.GameMusic.volume);

            session.Run("play");
            Assert.True(session.Until(() => scene.Score.Score == 1));
            // The first landing plays sound 0 exactly once.
            Assert.Equal(1, scene.Sounds[0].PlayCount);
        }
    }
}

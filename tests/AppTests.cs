/*
 * Checks the app end to end by driving App with the same commands a console user types and
 * matching fragments of the state line it returns. Each test starts a new run, which Player.Run
 * resets, against the shipped StreamingAssets folder and its own empty persistent folder. Waits
 * are chosen around the thresholds the scripts use, such as the three-second intro and the
 * three-second gaze. InMain brings a run into the Main scene for the gaze, VR and follower tests.
 */
using System;
using System.IO;
using Albezo.Zenvirel.Example;
using Albezo.Zenvirel.Utilities;
using UnityEngine;
using Xunit;

namespace Albezo.Zenvirel.Tests
{
    /// <summary>
    /// The app's parts through the start's scenes; one class, so the runs of the one engine never overlap.
    /// </summary>
    public class AppTests
    {
        /// <summary>
        /// The Main state while in AR after a return from VR: the Vuforia device enabled, the
        /// camera background on, the one copied data set active and the AR camera in use.
        /// </summary>
        private const string ArState = "xr=Vuforia(True) background=True datasets=1/1 ar=True vr=False";

        /// <summary>
        /// The test output must hold StreamingAssets/Vuforia with CyneRo.dat and CyneRo.xml; the
        /// intro copies them, and the tracker counts them as one data set.
        /// </summary>
        private static readonly string Shipped = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets a fresh temporary folder.
        /// </summary>
        private readonly string _persistent = Directory.CreateTempSubdirectory().FullName;

        [Fact]
        public void IntroCopiesBothFilesThenShowsInstructionOnlyAfterThreeSeconds()
        {
            var app = new App(Shipped, _persistent);

            // 2.9 s is 145 frames: the copy is done but the three seconds aren't up; 0.2 s more
            // crosses them.
            Assert.Contains("Intro#0 Portrait extracted=True", app.Do("wait 2.9"));
            foreach (var file in new[] { "CyneRo.dat", "CyneRo.xml" })
                Assert.Equal(File.ReadAllBytes(Path.Combine(Shipped, "Vuforia", file)),
                    File.ReadAllBytes(Path.Combine(_persistent, file)));
            Assert.Contains("Instruction#1", app.Do("wait 0.2"));
        }

        [Fact]
        public void IntroKeepsAnExistingCopy()
        {
            // A file already present in the persistent folder must survive the intro unchanged.
            File.WriteAllText(Path.Combine(_persistent, "CyneRo.xml"), "old");
            var app = new App(Shipped, _persistent);

            Assert.Contains("Instruction#1", app.Do("wait 3.1"));
            Assert.Equal("old", File.ReadAllText(Path.Combine(_persistent, "CyneRo.xml")));
        }

        [Fact]
        public void IntroMovesOnWhenADataSetFileIsMissing()
        {
            // Only the .dat exists in this streaming folder, so the .xml copy fails, and the intro
            // must still move on.
            var streaming = Directory.CreateTempSubdirectory().FullName;
            Directory.CreateDirectory(Path.Combine(streaming, "Vuforia"));
            File.WriteAllText(Path.Combine(streaming, "Vuforia", "CyneRo.dat"), "");

            Assert.Contains("Instruction#1", new App(streaming, _persistent).Do("wait 3.1"));
        }

        [Fact]
        public void NextWalksThePagesThenDisablesTheButtonsAndLoadsLoading()
        {
            var app = new App(Shipped, _persistent);

            Assert.Contains("page=1/3 buttons=True", app.Do("wait 3.1"));
            Assert.Contains("page=2/3 buttons=True", app.Do("tap next"));
            Assert.Contains("page=3/3 buttons=True", app.Do("tap next"));
            // On the last page, next disables the buttons instead of turning the page.
            Assert.Contains("page=3/3 buttons=False", app.Do("tap next"));
            // A load takes effect at the next Step, so one frame is enough.
            Assert.Contains("Loading#2", app.Do("wait 0.02"));
        }

        [Fact]
        public void SkipDisablesTheButtonsAndLoadsLoadingAtOnce()
        {
            var app = new App(Shipped, _persistent);
            app.Do("wait 3.1");

            Assert.Contains("page=1/3 buttons=False", app.Do("tap skip"));
            Assert.Contains("Loading#2", app.Do("wait 0.02"));
        }

        [Fact]
        public void LoadingSpinsInLandscapeThenLoadsMain()
        {
            var app = new App(Shipped, _persistent);
            app.Do("wait 3.1");
            app.Do("tap skip");

            // The first frame both loads Loading and runs its Start and Update, turning the
            // spinner 3.6 degrees in 0.02 s.
            Assert.Contains("Loading#2 LandscapeLeft spinner=3.6", app.Do("wait 0.02"));
            Assert.Contains("Main#3", app.Do("wait 0.02"));
        }

        [Fact]
        public void GazeOfThreeSecondsOnAnAr2VrButtonPlaysItsClipInVr()
        {
            var app = InMain();
            app.Do("look 90 0");

            Assert.Contains("xr=(False)", app.Do("wait 2.9"));
            // The two waits total 3.9 s of gaze at yaw 90, so Ocean plays and the data sets are
            // deactivated.
            Assert.Contains("xr=cardboard(True) background=False datasets=0/1 ar=False vr=True clip=Ocean playing=True",
                app.Do("wait 1"));
        }

        [Fact]
        public void GazeCountStartsAgainOnAnotherButtonAndOnNothing()
        {
            var app = InMain();
            app.Do("look 0 0");
            app.Do("wait 2");
            app.Do("look 90 0");

            // Two seconds on Forest then two on Ocean never reach three on one button, because the
            // count restarts on a new target.
            Assert.Contains("xr=(False) background=True datasets=1/1 ar=True vr=False clip= playing=False exposure=0.00 focus=Ar2Vr Ocean",
                app.Do("wait 2"));
            // Yaw 270 hits nothing, and focus clears within one frame.
            app.Do("look 270 0");
            Assert.Contains("focus=none", app.Do("wait 0.02"));
            app.Do("look 90 0");
            Assert.Contains("clip= ", app.Do("wait 2"));
        }

        [Fact]
        public void VrFadesInThenReturnsToArAtTheClipsEndAndByTheVr2ArButton()
        {
            var app = InMain();
            app.Do("wait 3.1");
            Assert.Contains("xr=cardboard(True) background=False datasets=0/1 ar=False vr=True clip=Forest playing=True exposure=1.00 focus=none",
                app.Do("wait 2.5"));

            app.Do("look 270 0");
            Assert.Contains(ArState + " clip=Forest playing=False exposure=0.00", app.Do("wait 3.5"));

            // Ocean runs 8 s and has played at most 7.5 s by the next check, so that return to AR
            // comes from the gaze at the Vr2Ar button at yaw 180.
            app.Do("look 90 0");
            Assert.Contains("clip=Ocean playing=True", app.Do("wait 3.5"));
            app.Do("look 180 0");
            Assert.Contains(ArState + " clip=Ocean playing=False exposure=0.00", app.Do("wait 4"));
            // One more frame is needed before the focus material clears after the return.
            Assert.Contains("focus=none", app.Do("wait 0.02"));
        }

        [Fact]
        public void EscapeReturnsToArAndDoesNothingInAr()
        {
            var app = InMain();
            // 3.04 s is just past the three-second gaze on Forest; the escape lands before a clip
            // is assigned, so clip stays empty.
            app.Do("wait 3.04");
            app.Do("key escape");
            Assert.Contains(ArState + " clip= playing=False exposure=0.00", app.Do("wait 3"));

            app = InMain();
            app.Do("look 270 0");
            // In AR, escape changes nothing.
            Assert.Contains("xr=(False)", app.Do("key escape"));

            app.Do("look 0 0");
            app.Do("wait 5.5");
            app.Do("look 270 0");
            app.Do("key escape");
            Assert.Contains(ArState + " clip=Forest playing=False exposure=0.00", app.Do("wait 1"));
        }

        [Fact]
        public void FollowerTakesTheHeadsYawAndKeepsItsPitchAndRoll()
        {
            var app = InMain();
            app.Do("look 45 20");

            Assert.Contains("follower=10/45/5", app.Do("wait 0.02"));
        }

        [Fact]
        public void NamedSceneLoadWaitsForItsDelayAndItsCondition()
        {
            var app = new App(Shipped, _persistent);
            var ready = true;
            // The loader starts in Intro. All waits here add up to 1.24 s, well before the intro's
            // own move at three seconds, so only this coroutine can load Main.
            new GameObject("Loader").AddComponent<MonoBehaviour>()
                .StartCoroutine(SceneUtilities.LoadSceneCoroutine("Main", () => ready, 1f));

            Assert.Contains("Intro#0", app.Do("wait 0.9"));
            ready = false;
            // At 1.2 s the delay is over but the condition is false, so the load must still wait.
            Assert.Contains("Intro#0", app.Do("wait 0.3"));
            ready = true;
            Assert.Contains("Main#3", app.Do("wait 0.04"));
        }

        private App InMain()
        {
            var app = new App(Shipped, _persistent);
            app.Do("wait 3.1");
            app.Do("tap skip");
            // Two frames: the first loads Loading, and the second lets Loading load Main.
            app.Do("wait 0.04");
            return app;
        }
    }
}

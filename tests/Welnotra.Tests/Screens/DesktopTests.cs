/*
 * Checks desktop screen behaviour on a simulated engine. It covers switching full screen with
 * Escape and storing the window size in PlayerPrefs, placing a hint popup by its snap direction,
 * and moving focus with Tab. The constructor's Begin sets up each test. Press holds a key for one
 * frame and lets it go on the next.
 */
using Galvetix.Welnotra.Domain.DataStructs;
using Galvetix.Welnotra.Presentation.Components;
using Galvetix.Welnotra.Presentation.Setup;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Welnotra.Tests.Screens.Scene;
using static Welnotra.Tests.SceneHelpers;

namespace Welnotra.Tests.Screens
{
    public class DesktopTests : DataFolderTest
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so Begin runs before every one.
        /// </summary>
        public DesktopTests() => Begin();

        private static void Press(KeyCode key)
        {
            Input.SetKey(key, true);
            EngineLoop.RunFrame();
            Input.SetKey(key, false);
            EngineLoop.RunFrame();
        }

        [Fact]
        public void EscapeTogglesFullScreenAndTheWindowSizeIsKeptForTheNextStart()
        {
            // Even from an 800 × 600 window, the manager's first frame with no stored size goes to
            // 1920 × 1080 full screen.
            Screen.SetResolution(800, 600, FullScreenMode.Windowed, 60);
            Add<FullScreenManager>(null);
            EngineLoop.RunFrame();
            Assert.Equal((1920, 1080, true), (Screen.width, Screen.height, Screen.fullScreen));

            // Leaving full screen sets a 640 × 360 window.
            Press(KeyCode.Escape);
            Assert.Equal((640, 360, false), (Screen.width, Screen.height, Screen.fullScreen));
            Screen.SetResolution(1000, 600, FullScreenMode.Windowed, 60);
            // After the window is resized to 1000 × 600, these timed frames and one more pass
            // before the stored size is read back, with 0 for windowed.
            EngineLoop.RunFrame(1f);
            EngineLoop.RunFrame(1.5f);
            EngineLoop.RunFrame();
            Assert.Equal((1000, 600, 0), (PlayerPrefs.GetInt("PreferredResolutionWidth"),
                PlayerPrefs.GetInt("PreferredResolutionHeight"), PlayerPrefs.GetInt("PreferredResolutionFullscreen")));

            // A second Begin stands for the next start, and the stored 1000 × 600 windowed size
            // wins over the full-screen resolution set just before the manager is added.
            Begin();
            Screen.SetResolution(1920, 1080, FullScreenMode.FullScreenWindow, 60);
            Add<FullScreenManager>(null);
            EngineLoop.RunFrame();
            Assert.Equal((1000, 600, false), (Screen.width, Screen.height, Screen.fullScreen));
        }

        [Fact]
        public void AHintSnappedBelowItsElementShowsItsPopupBelowIt()
        {
            var canvas = new GameObject("Canvas", typeof(RectTransform));
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(1000, 1000);
            var popup = Add<HintPopup>(canvas, "content", Add<TextMeshProUGUI>(null), "background", Add<Image>(null).transform);
            var hint = Add<Hint>(canvas, "title", "Tempo", "description", "", "snapDir", SnapDir.Down);
            EngineLoop.RunFrame();

            // The popup is checked only after a 0.6 s frame and one more frame following the
            // pointer entering.
            hint.OnPointerEnter(new PointerEventData());
            EngineLoop.RunFrame(0.6f);
            EngineLoop.RunFrame();
            Assert.True(popup.transform.position.y < hint.transform.position.y);
        }

        [Fact]
        public void TabMovesFocusToTheNextControlAndBackWhenAllWereVisited()
        {
            Add<TabUIControl>(null);
            var controls = new Selectable[3];
            for (var i = 0; i < 3; i++)
            {
                // The middle control is an input field and the others are buttons; x positions 0,
                // 100 and 200 set their left-to-right order.
                controls[i] = i == 1 ? Add<TMP_InputField>(null) : Button();
                controls[i].transform.position = new Vector3(100 * i, 0, 0);
            }
            EngineLoop.RunFrame();
            EventSystem.current.SetSelectedGameObject(controls[0].gameObject);

            Press(KeyCode.Tab);
            Assert.Same(controls[1].gameObject, EventSystem.current.currentSelectedGameObject);
            Press(KeyCode.Tab);
            Assert.Same(controls[2].gameObject, EventSystem.current.currentSelectedGameObject);
            // With all three visited, Tab from the last control goes back to the middle one, not
            // the first.
            Press(KeyCode.Tab);
            Assert.Same(controls[1].gameObject, EventSystem.current.currentSelectedGameObject);
            // Left arrow moves from the middle control to the one at x 0.
            Press(KeyCode.LeftArrow);
            Assert.Same(controls[0].gameObject, EventSystem.current.currentSelectedGameObject);
        }
    }
}

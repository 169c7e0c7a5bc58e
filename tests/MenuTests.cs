/*
 * Drives the menu scene. StartMenu sets the language, registers the scenes behind the licence and
 * loads MenuIndex. Tests then click, hover, or set field, slider and dropdown values, and step
 * frames. They check texts, panels, colours, Variables and files in the working directory. Some
 * tests reset the engine and start again within the same directory. This checks what outlasts a
 * load: the version lock file, settings.cfg, and the values ParametersManager keeps.
 */
using System.IO;
using System.Linq;
using Example;
using LorreNix.Parameters;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class MenuTests : Host
    {
        /// <summary>
        /// Sends a pointer click through the current EventSystem. Handlers run inside this call,
        /// which is why some asserts follow without a step.
        /// </summary>
        static void Click(Component target) =>
            ExecuteEvents.Execute(target.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

        /// <summary>
        /// The language is set before loading, so the texts come out localized from the first
        /// frame.
        /// </summary>
        static void StartMenu(string language = "English")
        {
            I2.Loc.LocalizationManager.CurrentLanguage = language;
            Scenes.RegisterBehindLicence();
            Engine.LoadScene(Scenes.MenuIndex);
            Engine.Step(2);
        }

        /// <summary>
        /// Paths are relative to the main menu's parent. A wrong path makes Find return null and
        /// this line throw.
        /// </summary>
        static bool Shown(string path) => Scenes.MainMenu.transform.parent.Find(path).gameObject.activeSelf;

        [Fact]
        public void IdentityFollowsTheLanguageAndTheVersion()
        {
            StartMenu();
            MainMenuTexts(out string name, out string version, out string uid);
            Assert.Equal(Application.productName, name);
            Assert.Equal("Version " + Application.version, version);
            Assert.Equal("UDI : (01)00000000000000(8012)1.0.0 - v1.0.0", uid);
            Assert.Same(Scenes.MainMenu.softwareLogo, Scenes.MainMenu.sprite_logo.sprite);

            I2.Loc.LocalizationManager.CurrentLanguage = "French";
            Engine.Step(1);
            MainMenuTexts(out name, out _, out uid);
            // One step after a language change, the name and the UID label prefix follow the new
            // language.
            Assert.Equal("Programme", name);
            Assert.StartsWith("IUD : ", uid);

            // Placeholders without a version part stay; a typed "\n" becomes a line break.
            I2.Loc.LocalizationManager.CurrentLanguage = "German";
            Scenes.MainMenu.softwareVersion = "2.1";
            // "\\n" here is a backslash and an n. Trace with version 2.1: {v1} becomes 2 and {v2}
            // becomes 1. {v3} has no part and stays literal, and the typed \n becomes a real line
            // break.
            Scenes.MainMenu.productUID_static = "{v1}-{v2}-{v3}\\n";
            Engine.Step(1);
            MainMenuTexts(out name, out version, out uid);
            Assert.Equal(Application.productName, name);
            Assert.Equal("Version 2.1", version);
            Assert.Equal("UDI : 2-1-{v3}\n - v2.1", uid);
        }

        static void MainMenuTexts(out string name, out string version, out string uid)
        {
            name = Scenes.MainMenu.text_softwareName.text;
            version = Scenes.MainMenu.text_softwareVersion.text;
            uid = Scenes.MainMenu.text_productUID.text;
        }

        [Fact]
        public void TabsAddRemoveAndSwitch()
        {
            StartMenu();
            Assert.True(Shown("Panels/Panel_Session"));
            Assert.False(Shown("Panels/Panel_Shortcuts"));

            Scenes.MainMenu.AddNewMenu("Extra");
            Scenes.MainMenu.AddNewShortcuts("More");
            // GetMenus lists tabs in the order they were added. AddNewShortcuts gives its panel a
            // shortcuts component, unlike AddNewMenu.
            Assert.Equal(new[] { "Session", "Shortcuts", "Extra", "More" }, Scenes.MainMenu.GetMenus());
            Assert.Equal("Extra", Scenes.MenuTabs.transform.Find("Button_Extra/Text").GetComponent<Text>().text);
            Assert.NotNull(Scenes.MainMenu.content_panel.Find("Panel_More").GetComponent<LorreNix.Menu.UI_Raccourcis>());
            // Removing a tab drops both its button and its panel. The remaining tabs keep their
            // order.
            Scenes.MainMenu.RemoveMenu("Extra");
            Assert.Equal(new[] { "Session", "Shortcuts", "More" }, Scenes.MainMenu.GetMenus());
            Assert.Equal(new[] { "Button_Session", "Button_Shortcuts", "Button_More" }, Scenes.MenuTabs.transform.Cast<Transform>().Select(t => t.name));
            Assert.Null(Scenes.MainMenu.content_panel.Find("Panel_Extra"));

            // A click latches on the tab; the strip shows its panel and colours the tab.
            Transform shortcutsTab = Scenes.MenuTabs.transform.GetChild(1);
            // The panel switch and tab colours show after two steps, not inside the click.
            Click(shortcutsTab);
            Engine.Step(2);
            Assert.False(Shown("Panels/Panel_Session"));
            Assert.True(Shown("Panels/Panel_Shortcuts"));
            Assert.Equal(UIConstants.Blue, shortcutsTab.GetComponent<Image>().color);
            Assert.Equal(UIConstants.DarkGrey, Scenes.MenuTabs.transform.GetChild(0).GetComponent<Image>().color);
            // Hovering the unselected tab turns it grey. The selected tab stays blue.
            ExecuteEvents.Execute(Scenes.MenuTabs.transform.GetChild(0).gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Engine.Step(1);
            Assert.Equal(UIConstants.Grey, Scenes.MenuTabs.transform.GetChild(0).GetComponent<Image>().color);

            // Shortcut pages: arrows hidden at the ends, the index stays in range.
            var pages = Scenes.MenuShortcuts;
            Assert.False(pages.leftArrow.activeSelf);
            // The strip has three pages. Three right clicks from page 0 end on the last page, with
            // the right arrow hidden, and the index never goes past it.
            for (int i = 0; i < 3; i++) Click(pages.rightArrow.GetComponent<Button>());
            Engine.Step(1);
            Assert.Equal(new[] { false, false, true }, pages.content.transform.Cast<Transform>().Select(t => t.gameObject.activeSelf));
            Assert.True(pages.leftArrow.activeSelf);
            Assert.False(pages.rightArrow.activeSelf);
            // One left click goes back to page 1.
            Click(pages.leftArrow.GetComponent<Button>());
            Engine.Step(1);
            Assert.True(pages.content.transform.GetChild(1).gameObject.activeSelf);
        }

        [Fact]
        public void SmallPartsOfTheMenu()
        {
            StartMenu();
            // LogoIdleAnimation starts from nothing.
            Assert.InRange(Scenes.MainMenu.sprite_logo.transform.localScale.x, 0f, 0.1f);

            // OnStartEvent calibrated the height from the head camera (1.6 m) at the end of frame 1.
            Assert.Equal("171", Scenes.MenuPatientHeight.text);

            // Popup on pointer enter and exit.
            GameObject popup = Scenes.MenuInfo.transform.Find("Popup").gameObject;
            Assert.False(popup.activeSelf);
            ExecuteEvents.Execute(Scenes.MenuInfo.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler);
            Assert.True(popup.activeSelf);
            // The info image is fully opaque on enter and half transparent on exit.
            Assert.Equal(1f, Scenes.MenuInfo.GetComponent<Image>().color.a);
            ExecuteEvents.Execute(Scenes.MenuInfo.gameObject, new PointerEventData(EventSystem.current), ExecuteEvents.pointerExitHandler);
            Assert.False(popup.activeSelf);
            Assert.Equal(0.5f, Scenes.MenuInfo.GetComponent<Image>().color.a);

            // FPS counter: hidden, shown with F, value from the frame time.
            Assert.All(Scenes.FPSCounter.transform.Cast<Transform>(), t => Assert.False(t.gameObject.activeSelf));
            Input.Tap(KeyCode.F);
            Engine.Step(1);
            Assert.All(Scenes.FPSCounter.transform.Cast<Transform>(), t => Assert.True(t.gameObject.activeSelf));
            // At 60 steps a second the counter reads 60.
            Assert.Equal("<color=#AAAA00>60</color>", Scenes.FPSCounter.TextValue.text);

            // Start loads the game; the counter and the settings stay, once each.
            Click(Scenes.MenuStartButton);
            // The FPS counter and the settings object outlive the scene load. Loading the menu
            // again must not create second copies.
            Engine.Step(1);
            Assert.Equal(Scenes.GameIndex, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            Assert.NotNull(GameObject.Find("FPSCounter"));
            Assert.NotNull(Settings.instance);
            Scenes.MainMenu.StartButton("Menu");
            Engine.Step(2);
            Assert.Single(Object.FindObjectsOfType<LorreNix.FPSCounter.FPSCounterPanel>());
            Assert.Single(Object.FindObjectsOfType<Settings>());
            // An unknown scene name is only logged, and the current scene stays.
            Scenes.MainMenu.StartButton("Nowhere");
            Engine.Step(1);
            Assert.True(Logged("Scene 'Nowhere' couldn't be loaded"));

            Click(Scenes.MenuQuitButton);
            // Quit stops the engine, which may take several steps, so the test waits for it.
            Assert.True(Engine.StepUntil(() => !Engine.Running, 10));
        }

        [Fact]
        public void UpdatePopupShowsOncePerVersion()
        {
            StartMenu();
            // On the first start, no "<version>.lock" exists, so the popup shows and the lock is
            // written. A second start in the same directory finds the lock and hides the popup.
            Assert.True(Scenes.UpdateNotification.NotificationPopUp.activeSelf);
            Assert.True(File.Exists(Path.Combine(Dir, Application.version + ".lock")));

            Engine.Reset();
            StartMenu();
            Assert.False(Scenes.UpdateNotification.NotificationPopUp.activeSelf);

            Assert.Equal(new[] { "1", "0", "0" }, Scenes.MenuInformations.SplitToString());
            Scenes.MenuInformations.softwareVersion = "2.1";
            Assert.Equal(new[] { "2", "1", "" }, Scenes.MenuInformations.SplitToString());
            Scenes.MenuInformations.softwareVersion = "1.2.3.4";
            Assert.Equal(new[] { "1", "2", "3" }, Scenes.MenuInformations.SplitToString());
            Scenes.MenuInformations.softwareVersion = "";
            Assert.Equal(new string[3], Scenes.MenuInformations.SplitToString());
        }

        [Fact]
        public void SessionSettingsFollowTheMode()
        {
            // Variables is static, so the timer flag is set before loading. The timer toggle click
            // later must then turn it on.
            Variables.isTimer = false;
            StartMenu();
            Assert.Equal(Variables.Mode.Head, Variables.mode);
            // In Head mode, the patient height field's parent is hidden.
            Assert.False(Scenes.MenuPatientHeight.transform.parent.gameObject.activeSelf);

            // Setting the dropdown value raises its change event. Feet mode sets the amplitude
            // range to 0.5–8, with 4 as the default, and disables the environment.
            Scenes.MenuMode.Dropdown_AttachedDropdown.value = (int)Variables.Mode.Feet;
            Engine.Step(2);
            Assert.Equal(Variables.Mode.Feet, Variables.mode);
            Assert.Equal(0.5f, Scenes.MenuAmplitude.Slider_AttachedSlider.minValue);
            Assert.Equal(8f, Scenes.MenuAmplitude.Slider_AttachedSlider.maxValue);
            Assert.Equal(4f, Variables.maxBackAngle);
            Assert.Equal(4f.ToString("F1") + " °", Scenes.MenuAmplitude.Text_AttachedText.text);
            // For Feet, the last door limit is the amplitude over 3: 4 gives max 1.333, and 6.3
            // gives min −2.1.
            Assert.Equal(4f / 3, Scenes.MenuLastDoor.GetMaxValue(), 4);
            Assert.True(Scenes.MenuPatientHeight.transform.parent.gameObject.activeSelf);
            Assert.False(Scenes.MenuEnvironment.isOn);
            Assert.False(Scenes.MenuEnvironment.interactable);
            Assert.False(Variables.hasDecor);

            Image field = Scenes.MenuPatientHeight.GetComponent<Image>();
            Scenes.MenuPatientHeight.text = "165";
            Assert.Equal(UIConstants.InputFieldNormalColor, field.color);
            Assert.True(Scenes.MenuStartButton.interactable);
            Assert.Equal(165f, Variables.patientHeight);
            // "99" and "" are both rejected. The field turns to the error colour and Start is
            // disabled, and patientHeight keeps the last valid 165. "100" is accepted, so the
            // lower bound lies between 99 and 100.
            foreach (string wrong in new[] { "99", "" })
            {
                Scenes.MenuPatientHeight.text = wrong;
                Assert.Equal(UIConstants.InputFieldErroneousColor, field.color);
                Assert.False(Scenes.MenuStartButton.interactable);
                Assert.Equal(165f, Variables.patientHeight);
            }
            Scenes.MenuPatientHeight.text = "100";
            Assert.True(Scenes.MenuStartButton.interactable);
            Scenes.MenuHead.localPosition = new Vector3(0, 1.5f, 0);
            // Calibrate reads the head height, here 1.5 m, and writes both the field and
            // Variables.patientHeight.
            Click(Scenes.MenuCalibrateButton);
            Assert.Equal("160", Scenes.MenuPatientHeight.text);
            Assert.Equal(160f, Variables.patientHeight);

            Scenes.MenuAmplitude.Slider_AttachedSlider.value = 6.3f;
            Engine.Step(1);
            Assert.Equal(6.3f, Variables.maxBackAngle);
            Assert.Equal(-2.1f, Scenes.MenuLastDoor.Slider_AttachedSlider.minValue, 4);

            // Back: the Head range and default; the environment comes back; a short height no longer blocks.
            Scenes.MenuPatientHeight.text = "";
            Scenes.MenuMode.Dropdown_AttachedDropdown.value = (int)Variables.Mode.Back;
            Engine.Step(2);
            Assert.Equal(10f, Scenes.MenuAmplitude.GetMinValue());
            Assert.Equal(90f, Scenes.MenuAmplitude.GetMaxValue());
            Assert.Equal(25f, Variables.maxBackAngle);
            Assert.True(Scenes.MenuEnvironment.isOn && Scenes.MenuEnvironment.interactable);
            Assert.True(Scenes.MenuStartButton.interactable);
            Scenes.MenuAmplitude.Slider_AttachedSlider.value = 75;
            Engine.Step(1);
            // At amplitude 75 in Back mode, the last door range is ±20.
            Assert.Equal(20f, Scenes.MenuLastDoor.GetMaxValue());
            Assert.Equal(-20f, Scenes.MenuLastDoor.GetMinValue());

            // Without the default, a value outside the new range is clamped into it.
            Utilities.ApplySettings(Scenes.MenuAmplitude, Variables.amplitudeSliderSettings[Variables.Mode.Feet]);
            Assert.Equal(8f, Scenes.MenuAmplitude.GetValue());

            // The other setters write Variables.
            Scenes.MenuHoldingTime.Slider_AttachedSlider.value = 5;
            Scenes.MenuHeightOffset.Slider_AttachedSlider.value = -10;
            Click(Scenes.MenuSmooth);
            Click(Scenes.MenuTimer);
            Engine.Step(1);
            Assert.Equal(5f, Variables.holdingTime);
            Assert.Equal(-10f, Variables.offsetHeight);
            Assert.True(Variables.isSmooth);
            Assert.True(Variables.isTimer);
            Assert.True(Scenes.MenuDuration.gameObject.activeSelf);
            // A second click turns the timer off and hides the duration block.
            Click(Scenes.MenuTimer);
            Engine.Step(1);
            Assert.False(Scenes.MenuDuration.gameObject.activeSelf);
        }

        [Fact]
        public void ParametersManagerKeepsBlockValuesAcrossMenuLoads()
        {
            StartMenu("French");
            // With French set before loading, the mode dropdown lists the three modes in French.
            Assert.Equal(new[] { "Tête", "Dos", "Pieds" }, Scenes.MenuMode.Dropdown_AttachedDropdown.options.Select(o => o.text));
            Scenes.MenuSpeed.Slider_AttachedSlider.value = 0.5f;
            Scenes.MenuMode.Dropdown_AttachedDropdown.value = 1;
            Engine.Step(1);
            // ParametersManager records block values by name. An unknown name returns null.
            Assert.Equal(0.5f, ParametersManager.GetParameter_Slider("Speed").value);
            Assert.Equal(1, ParametersManager.GetParameter_Dropdown("Mode").value);
            Assert.Null(ParametersManager.GetParameter("Unknown"));

            // speedDoors is reset on purpose. After the reload, 0.5 must come back from the
            // manager, not from Variables.
            Variables.speedDoors = 0.45f;
            Scenes.MainMenu.StartButton(Scenes.MenuIndex);
            Engine.Step(2);
            // Only one manager exists after the reload. It restores the slider and dropdown and
            // writes them back to Variables, so dropdown 1 becomes Back.
            Assert.Single(Object.FindObjectsOfType<ParametersManager>());
            Assert.Equal(0.5f, Scenes.MenuSpeed.Slider_AttachedSlider.value);
            Assert.Equal(0.5f, Variables.speedDoors);
            Assert.Equal(1, Scenes.MenuMode.Dropdown_AttachedDropdown.value);
            Assert.Equal(1, ParametersManager.GetParameter_Dropdown("Mode").value);
            Assert.Equal(Variables.Mode.Back, Variables.mode);
        }

        [Fact]
        public void SettingsFileChoosesTheDisplay()
        {
            // Display.displays and the XR flag are static, so the finally block restores both for
            // later tests.
            Display[] displays = Display.displays;
            try
            {
                UnityEngine.XR.XRSettings.enabled = true;
                StartMenu();
                // The first start writes settings.cfg. With XR on and no second-screen setting, VR
                // mode is logged and the second camera stays off.
                Assert.True(File.Exists(Path.Combine(Dir, "settings.cfg")));
                Assert.False(Scenes.SecondScreenCamera.gameObject.activeSelf);
                Assert.True(Logged("Display VR mode!"));

                // The lines are a valid bool, a line with no "=", a line with two "=", an empty
                // key and a float. Each malformed line is logged and skipped, so "key" is not
                // stored.
                File.WriteAllText(Path.Combine(Dir, "settings.cfg"), "enableSecondScreenDisplay=true\nno separator\nkey=a=b\n=value\nscale=1.5\n");
                // Two displays, the second at 1280×1024, give the second screen something to
                // activate.
                Display.displays = new[] { new Display(), new Display { systemWidth = 1280, systemHeight = 1024 } };
                Engine.Reset();
                StartMenu();
                Assert.True(Settings.GetBool("enableSecondScreenDisplay"));
                var culture = System.Globalization.CultureInfo.CurrentCulture;
                // "1.5" must still parse as 1.5 under a culture that writes decimals with a comma.
                System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("fr-FR");   // decimal comma
                try { Assert.Equal(1.5f, Settings.GetFloat("scale")); }
                finally { System.Globalization.CultureInfo.CurrentCulture = culture; }
                Assert.True(Logged("Can't read line : no separator"));
                Assert.True(Logged("Can't read line : key=a=b"));
                Assert.True(Logged("Can't read line : =value"));
                Assert.False(Settings.Exists("key"));
                // Turning the second screen on switches XR off and activates display 1. It also
                // parents the second camera to the head at zero offset.
                Assert.False(UnityEngine.XR.XRSettings.enabled);
                Assert.True(Display.displays[1].active);
                Assert.Same(Scenes.MenuHead, Scenes.SecondScreenCamera.parent);
                Assert.Equal(Vector3.zero, Scenes.SecondScreenCamera.localPosition);
                Assert.True(Scenes.SecondScreenCamera.gameObject.activeSelf);

                // A value that is not a bool is reported and the VR view stays.
                File.WriteAllText(Path.Combine(Dir, "settings.cfg"), "enableSecondScreenDisplay=yes\n");
                Engine.Reset();
                Log.Clear();
                StartMenu();
                Assert.True(Logged("Can't check for parameter : enableSecondScreenDisplay"));
                Assert.False(Scenes.SecondScreenCamera.gameObject.activeSelf);
            }
            finally
            {
                Display.displays = displays;
                UnityEngine.XR.XRSettings.enabled = true;
            }
        }
    }
}

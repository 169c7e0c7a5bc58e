/*
 * When arg_gpv3 is set, the menu shows a black screen. Once a stopwatch started in Start passes
 * delay seconds, it clicks the start button and then the extra buttons for the user. A listener
 * added in Start records a manual click, so the automatic click is skipped.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Object = System.Object;

namespace Solvira.Tools {
	// Buttons call Listener methods: https://stackoverflow.com/questions/42160877/how-to-register-button-events-with-ienumerator
	public class AutoStartMenu : AutoStart {
		[Header("Set by the prefab")]
		public GameObject GameObject_blackScreen;

		[Header("To edit")] 
		public Button Button_startExerciceScene;
		public float delay = 0.1f;
		public Button[] Buttons_additionnalCalls;
		
		private bool _started = false;
		private bool _externallyStarted = false;
		
		private System.Diagnostics.Stopwatch _stopwatch = new System.Diagnostics.Stopwatch();

		void Start() { 
			if (arg_gpv3) {
				_stopwatch.Start();
				
				if (GameObject_blackScreen)
					GameObject_blackScreen.SetActive(true);
				
				if (Button_startExerciceScene) {
					// A manual click before the delay sets this, so Update skips the automatic
					// start.
					Button_startExerciceScene.onClick.AddListener(delegate {
						_externallyStarted = true;
					});
				}
			}
			else {
				if (GameObject_blackScreen)
					GameObject_blackScreen.SetActive(false);
			}
		}

		void Update() {
			if (!_started && arg_gpv3) {
				if (_stopwatch.Elapsed.TotalSeconds >= delay) {
					if (_externallyStarted) {
						Debug.Log("[AutoStart/Menu] Autostart already triggered by user -> Skip");
					}
					else if (Button_startExerciceScene) {
						// Inactive buttons are not clicked yet; Elapsed stays past delay after
						// Stop, so each frame retries.
						if (Button_startExerciceScene.gameObject.activeInHierarchy) {
							// Debug
							Debug.Log("[AutoStart/Menu] Autostart triggered after " + delay + "s");
							
							_started = true;
							Button_startExerciceScene.onClick.Invoke();
							
							// Runs after the start button's listeners, in array order, passing
							// over null or inactive entries.
							foreach (Button button in Buttons_additionnalCalls) {
								if (button && button.gameObject.activeInHierarchy)
									button.onClick.Invoke();
							}
						}
						else
							Debug.Log("[AutoStart/Menu] Waiting for the button's activation.");
					}
					else
						Debug.LogError("[AutoStart/Menu] Invalid start button!");

					
					_stopwatch.Stop();
				}
			}
		}
	}
}

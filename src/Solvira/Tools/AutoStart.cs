/*
 * Base of the autostart components: arg_gpv3 tells whether the program was started by the patient
 * manager with the gpv3 flag.
 */
using UnityEngine;

namespace Solvira.Tools {
	public class AutoStart : MonoBehaviour {
		protected bool arg_gpv3 => CommandLineArgs.Contains("gpv3");
	}
}

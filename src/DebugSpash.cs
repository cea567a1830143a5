/*
 * Waits one frame at a time, printing progress markers only when the local flag is on, and then
 * loads the scene named "Shop Test".
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;


public class DebugSpash : MonoBehaviour
{
    private IEnumerator Start() {
        // Fixed at false, so none of the prints run as written.
        bool debugFlag = false;

        if (debugFlag) {
            print("SplashScreen Start");
        }

        yield return null;

        if (debugFlag) {
            print("SplashScreen 1");
        }

        yield return null;


        if (debugFlag) {
            print("SplashScreen 2");
        }

        yield return null;


        if (debugFlag) {
            print("SplashScreen 3");
        }

        yield return null;

        if (debugFlag) {
            print("SplashScreen Final");
        }

        // Reached after four yields, so the load happens four frames after Start begins.
        SceneManager.LoadScene("Shop Test");
    }
}

// Stand-in for the game's Android activity (a host, not rebuilt): AndroidJavaClass("com.unity3d.player.UnityPlayer")
// gives "currentActivity", whose Call runs the activity's methods here:
//   "ShowAD"    the interstitial ad: logged.
//   "ExitGame"  quits the application as Application.Quit does.
//   "ShowVieod" the reward video: the ad service closes it unwatched and the activity sends OnRewardAdClosed to the
//               GameManager object. Only a test's own AndroidJavaObject.CompleteNextRewardVideo(amount) makes the
//               next video report itself completed (OnRewardAdCompleted(amount)) before it closes.
// Any other method is logged.
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        static float? NextRewardAmount;

        // For tests only: the next reward video is watched to the end and pays this amount.
        public static void CompleteNextRewardVideo(float amount) { NextRewardAmount = amount; }

        public FieldType GetStatic<FieldType>(string fieldName) { return (FieldType)(object)new AndroidJavaObject(); }

        public void Call(string methodName, params object[] args)
        {
            switch (methodName)
            {
                case "ShowAD": Debug.Log("Android activity: interstitial ad shown"); break;
                case "ExitGame": Application.Quit(); break;
                case "ShowVieod":
                    Debug.Log("Android activity: reward video shown");
                    GameManager Manager = Object.FindObjectOfType<GameManager>();
                    if (Manager == null) break;
                    if (NextRewardAmount != null) Manager.gameObject.SendMessage("OnRewardAdCompleted", NextRewardAmount.Value);
                    NextRewardAmount = null;
                    Manager.gameObject.SendMessage("OnRewardAdClosed");
                    break;
                default: Debug.Log("Android activity: " + methodName); break;
            }
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { }
    }
}

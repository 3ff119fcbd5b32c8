/*
 * Debug panel that runs one device probe, chosen by the exact text in its input field, each time
 * its button is pressed. Start adds the click listener and OnDestroy removes it, so the handler is
 * attached for the component's lifetime. A click calls Test_iOS_Permission, which switches on the
 * typed string. Depending on the value, it logs a location or microphone query, starts a
 * permission request coroutine, starts or ends microphone recording, or launches Locating_co or
 * Recording_co on this behaviour.
 */
using UnityEngine;

using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

namespace Ixvirex
{
    class DebugOtherTest : FunctionUIBase
    {
        public override string Title { get { return "其他測試"; } }

        [SerializeField]
        InputField m_TestTextInput;

        [SerializeField]
        Button m_TestButton;

        void Start()
        {
            m_TestButton.onClick.AddListener(OnTestButtonClick);
        }
        void OnDestroy()
        {
            m_TestButton.onClick.RemoveListener(OnTestButtonClick);
        }
        void OnTestButtonClick()
        {
            Test_iOS_Permission();
        }

        /// <summary>
        /// Passes the typed text to Platform.haveInstalledApp and logs the text together with the
        /// returned flag.
        /// </summary>
        void Test_haveInstalledApp()
        {
            bool flg = Platform.haveInstalledApp(m_TestTextInput.text);
            DebugHelper.LogFormat("test [{0}], result [{1}]", m_TestTextInput.text, flg);
        }
        void Test_iOS_Permission()
        {
            // Matching is exact string equality, so input such as " 1" or "01" matches no case and
            // the click does nothing.
            switch(m_TestTextInput.text)
            {
                case "1":
                    // Cases 1 to 3 log the statement before reading the property, so the log line
                    // shows which access was being attempted even if the read itself fails.
                    LoggerBase<Fred>.Test("var isEnable = Input.location.isEnabledByUser;");
                    bool isEnable = Input.location.isEnabledByUser;
                    break;
                case "2":
                    LoggerBase<Fred>.Test("var lastData = Input.location.lastData;");
                    LocationInfo lastData = Input.location.lastData;
                    break;
                case "3":
                    LoggerBase<Fred>.Test("var status = Input.location.status;");
                    LocationServiceStatus status = Input.location.status;
                    break;
                case "4":
                    StartCoroutine(Locating_co());
                    break;
                case "5":
                    LoggerBase<Fred>.TestFormat("PermissionManager.IsPermitted(UserPermission.RecordAudio) : {0}", PermissionManager.IsPermitted(UserPermission.RecordAudio));
                    break;
                case "6":
                    LoggerBase<Fred>.TestFormat("PermissionManager.ReuestPermission_co(UserPermission.RecordAudio)");
                    // The coroutine is started on this behaviour and is also handed this as its
                    // second argument, so Unity stops it if this component is destroyed or
                    // disabled.
                    StartCoroutine(PermissionManager.ReuestPermission_co(UserPermission.RecordAudio, this));
                    break;
                case "7":
                    LoggerBase<Fred>.TestFormat("PermissionManager.ReuestPermission_co(UserPermission.Location)");
                    StartCoroutine(PermissionManager.ReuestPermission_co(UserPermission.Location, this));
                    break;
                case "8":
                    // Logs the device count and then each name with its index; the else branch
                    // runs only when the array reference is null, while an empty array logs a
                    // count of 0.
                    string[] devices = Microphone.devices;
                    if(devices != null)
                    {
                        LoggerBase<Fred>.TestFormat("Microphone.devices : {0}", devices.Length);
                        for (int i = 0; i < devices.Length; i++)
                            LoggerBase<Fred>.TestFormat("{0} : {1}", i, devices[i]);
                    }
                    else
                    {
                        LoggerBase<Fred>.TestFormat("Microphone.devices is emtpy!!");
                    }
                    break;
                case "9":
                    // Case 9 starts a looping 1-second recording at 44100 Hz on the default device
                    // (null name), and case 10 ends recording on that same default device.
                    AudioClip clip = Microphone.Start(null, true, 1, 44100);
                    break;
                case "10":
                    Microphone.End(null);
                    break;
                case "11":
                    StartCoroutine(Recording_co());
                    break;
                case "12":
                    // Asks the platform for microphone authorization; the returned async operation
                    // is not waited on here.
                    Application.RequestUserAuthorization(UserAuthorization.Microphone);
                    break;
            }
        }

        /// <summary>
        /// Starts the location service and waits, frame by frame, while its status is Initializing.
        /// If the status is then anything other than Running, the coroutine logs the failure and
        /// ends. Otherwise it waits two more seconds, stops the service and logs the last fix.
        /// </summary>
        IEnumerator Locating_co()
        {
            LoggerBase<Fred>.TestFormat("start Locating_co");

            LocationService lo = Input.location;
            lo.Start();

            LoggerBase<Fred>.TestFormat("lo.Start()");

            // Countdown for the periodic status log: deltaTime is subtracted each frame and the
            // log fires and resets to 2 once it drops below 0, so at 60 fps one line appears about
            // every 120 frames.
            float time = 2;
            while (lo.status == LocationServiceStatus.Initializing)
            {
                yield return null;
                time -= Time.deltaTime;
                if (time < 0)
                {
                    time = 2;
                    LoggerBase<Fred>.TestFormat("Initializing : {0}", lo.status);
                }
            }

            LoggerBase<Fred>.TestFormat("start location service : {0}", lo.status);

            if(lo.status != LocationServiceStatus.Running)
            {
                LoggerBase<Fred>.TestFormat("失敗 : {0}", lo.status);
                yield break;
            }

            yield return new WaitForSeconds(2);

            lo.Stop();

            LocationInfo li = lo.lastData;
            // Longitude is printed before latitude, followed by the fix's timestamp.
            LoggerBase<Fred>.TestFormat("location : [{0}, {1}] at {2}", li.longitude, li.latitude, li.timestamp);
        }

        /// <summary>
        /// Records len seconds from the default microphone into a looping clip, waits the same
        /// number of seconds, ends recording, and then plays the clip. With len 3 at 44100 Hz the
        /// clip holds 3 × 44100 = 132300 samples per channel.
        /// </summary>
        IEnumerator Recording_co()
        {
            int len = 3;

            LoggerBase<Fred>.Test("開始錄製");
            AudioClip clip = Microphone.Start(null, true, len, 44100);
            LoggerBase<Fred>.Test("開始等待" + Time.time);
            yield return new WaitForSeconds(len);
            LoggerBase<Fred>.Test("結束等待" + Time.time);
            Microphone.End(null);

            // A new GameObject with an AudioSource is created on every run to play the recorded
            // clip; nothing here destroys it.
            GameObject go = new GameObject("___audio record test___");
            AudioSource src = go.AddComponent<AudioSource>();
            src.clip = clip;
            src.Play();
        }
    }
}

/*
 * Static relay for tutorial events: listeners add handlers to the public Action fields, and each
 * method raises its event with its argument, skipping the call while nothing is attached. Because
 * the fields are static, handlers outlive their subscribers unless removed, as TutorialStageMain
 * does in OnDestroy.
 */
namespace Ixvirex
{
    using UnityEngine;
    using System;

    public class TutorialEventDispatcher
    {
        public static Action<bool> Event_SwitchWeaponControl;
        public static Action<CameraType> Event_SwitchCamera;
        public static Action<AbilityFactory.AbilityType> Event_SwitchAbility;
        public static Action Event_GameTutorialCompleted;
        public static Action Event_ReceivedDailyLoginReward;

        /// <summary>
        /// _isLock is passed on unchanged; what locking means is left to the listeners.
        /// </summary>
        public static void ChangeControl(bool _isLock)
        {
            if (Event_SwitchWeaponControl != null)
                Event_SwitchWeaponControl(_isLock);
        }

        public static void ChangeAbility(AbilityFactory.AbilityType _type)
        {
            if (Event_SwitchAbility != null)
                Event_SwitchAbility(_type);
        }

        public static void ChangeCamera(CameraType _type)
        {
            if (Event_SwitchCamera != null)
                Event_SwitchCamera(_type);
        }

        public static void GameTutorialCompleted()
        {
            if (Event_GameTutorialCompleted != null)
                Event_GameTutorialCompleted();
        }

        public static void ReceivedDailyLoginReward()
        {
            if (Event_ReceivedDailyLoginReward != null)
                Event_ReceivedDailyLoginReward();
        }
    }
}

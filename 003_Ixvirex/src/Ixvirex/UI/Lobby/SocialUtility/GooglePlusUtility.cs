/*
 * The Google Plus variant of SocialUtility; calling Init or Login on it takes no action.
 */
using UnityEngine;
using JsonFx.Json;


namespace Ixvirex.UI.Lobby.SocialUtility
{
    public class GooglePlusUtility : SocialUtility
    {
        public override void Init()
        {
            
        }

        public override void Login()
        {
           
        }
    }
}

/*
 * Groups the energy and money panels, background image, and title and description texts into one
 * serialized set of inspector references.
 */
using Ixvirex.UI.Lobby.Members.Invite;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
    [Serializable]
    internal class TopInfoPanel
    {
        public EnergyInfoPanel EnergyInfoPanel;

        public MoneyInfoPanel MoneyInfoPanel;

        public Image TopInfoBG;

        public Text TitleText;

        public Text DescriptionText;
    }
}

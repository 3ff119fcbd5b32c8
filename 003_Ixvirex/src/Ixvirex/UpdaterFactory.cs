/*
 * Creates the updater for a material effect type and passes the owner id and renderer records
 * through. Total or an unlisted type yields null, which MaterialHandler treats as inactive.
 */
using UnityEngine;

namespace Ixvirex
{
    public class UpdaterFactory
    {
        public static UpdaterBase Factory(int _owner, MaterialManager.eMaterialType _type, MaterialHandlerPair[] _handlePair)
        {
            UpdaterBase result  = null;

            switch(_type)
            {
                case MaterialManager.eMaterialType.Transparent:
                    result  = new Transparent(_owner, _handlePair);
                    break;
                case MaterialManager.eMaterialType.Enemy:
                    result  = new Enemy(_owner, _handlePair);
                    break;
                case MaterialManager.eMaterialType.Stealth:
                    result  = new Stealth(_owner, _handlePair);
                    break;
            }

            return result;
        }
    }
}

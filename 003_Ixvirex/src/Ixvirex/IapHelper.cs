/*
 * Maps integer payment-method codes to localized names and sprite icons. It also folds carrier
 * billing codes into two group codes, -200 for phone billing and -201 for convenience pay.
 * Grouping applies only when UseGroupButton finds one of four SIM operator codes, and the group
 * codes have their own names and a shared icon here. The two enums list result codes of other
 * billing backends.
 */
namespace Ixvirex
{
    using UnityEngine;

    public static class IapHelper
    {
        // @see csHandler.h
        public enum MeasyResult
        {
            /// <summary>
            /// Result codes in the 200 range are success or user cancel, 100s are transaction and
            /// account states, 400s are request, device and network problems, and 500 is service
            /// unavailable.
            /// </summary>
            Success = 200,
            TrxExpired = 100,
            ErrorOp = 101,
            PaymentNotSupport = 102,
            OverCredit = 103,
            UserAuthorized = 104,
            UserCancel = 201,
            ParamInvalid = 400,
            NoSim = 401,
            ErrorNetwork = 402,
            MSISDNConfirm = 403,
            ErrorEmulator = 404,
            ErrorCountry = 405,
            SystemUnavailable = 500
        }

        // @see WGPayment.java
        // @see IabResult.java
        // @see GoogleBilling.cs
        public enum GoogleIabResult
        {
            /// <summary>
            /// These values follow the Google Play billing response codes; Unknown is -1, outside
            /// that set.
            /// </summary>
            Ok = 0,
            UserCanceled = 1,
            BillingUnavailable = 3,
            ItemUnavailable = 4,
            DeveloperError = 5,
            Error = 6,
            ItemAlreadyOwned = 7,
            ItemNotOwned = 8,
            Unknown = -1
        }

        #region 取得 付費管道

        /// <summary>
        /// Codes 57 and 98 share a name, and both group codes have entries. Any unlisted code
        /// returns an empty string, which IapMethodCell replaces with the number itself.
        /// </summary>
        public static string GetPaymentMethodName(int method)
        {
            switch (method)
            {
                case 46: return Localization.Get("介面文字/IOS付費管道", "Apple Store");
                case 50: return Localization.Get("介面文字/台灣之星手機付費", "台灣之星手機付費");
                case 52: return Localization.Get("介面文字/Credit Card", "Credit Card");
                case 54: return Localization.Get("介面文字/Google Play", "Google Play");
                case 57:
                case 98: return Localization.Get("介面文字/遠傳手機付費", "遠傳手機付費");
                case 58: return Localization.Get("介面文字/GASH", "GASH");
                case 63: return Localization.Get("介面文字/PayPal", "PayPal");
                case 69: return Localization.Get("介面文字/Zong", "Zong");
                case 77: return Localization.Get("介面文字/MyCard", "MyCard");
                case 82: return Localization.Get("介面文字/SMS", "SMS");
                case 83: return Localization.Get("介面文字/支付寶", "支付寶");
                case 89: return Localization.Get("介面文字/台灣大哥大便利付", "台灣大哥大便利付");
                case 90: return Localization.Get("介面文字/中華電信GASH", "中華電信GASH");
                case 91: return Localization.Get("介面文字/台灣大哥大GASH", "台灣大哥大GASH");
                case 92: return Localization.Get("介面文字/遠傳GASH", "遠傳GASH");
                case 96: return Localization.Get("介面文字/中華電信手機付費", "中華電信手機付費");
                case 97: return Localization.Get("介面文字/台灣大哥大手機付費", "台灣大哥大手機付費");
                case 99: return Localization.Get("介面文字/遠傳便利付", "遠傳便利付");
                case 102: return Localization.Get("介面文字/Xsolla", "Xsolla");
                case 103: return Localization.Get("介面文字/boku", "boku");
                case 104: return Localization.Get("介面文字/台灣之星便利付", "台灣之星便利付");
                case 106: return Localization.Get("介面文字/免費MyCard", "免費MyCard");
                case 124: return Localization.Get("介面文字/Viettel", "Viettel");
                case 131: return Localization.Get("介面文字/Mofifone", "Mofifone");
                case 132: return Localization.Get("介面文字/Vinaphone", "Vinaphone");
                case 133: return Localization.Get("介面文字/Fortumo", "Fortumo");
                case 141: return Localization.Get("介面文字/中華電信便利付", "中華電信便利付");
                case -200:
                    return Localization.Get("介面文字/手機付費", "手機付費");
                case -201:
                    return Localization.Get("介面文字/便利付", "便利付");
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Several codes share a sprite; for example 52 and 102 both use pic_pay2, and 89, 91 and
        /// 97 use pic_pay4. Code 46 and every unlisted code get "empty", and both group codes get
        /// pic_pay19.
        /// </summary>
        public static Sprite GetPaymentMethodSprite(int method)
        {
            switch (method)
            {
                case 46: return SpriteSheet.GetSprite("empty");
                case 50:
                case 104: return SpriteSheet.GetSprite("pic_pay20"); // 台灣之星手機付費
                case 52: return SpriteSheet.GetSprite("pic_pay2"); // Credit Card
                case 54: return SpriteSheet.GetSprite("pic_pay1"); // Google Play
                case 57:
                case 92:
                case 98: return SpriteSheet.GetSprite("pic_pay5"); // 遠傳手機付費
                case 58: return SpriteSheet.GetSprite("pic_pay10"); // GASH
                case 63: return SpriteSheet.GetSprite("pic_pay11"); // PayPal
                case 69: return SpriteSheet.GetSprite("pic_pay13"); // Zong
                case 77: return SpriteSheet.GetSprite("pic_pay9"); // MyCard
                case 82: return SpriteSheet.GetSprite("pic_pay7"); // SMS
                case 83: return SpriteSheet.GetSprite("pic_pay14"); // 支付寶
                case 89: return SpriteSheet.GetSprite("pic_pay4"); // 台灣大哥大便利付
                case 90:
                case 96:
                case 141: return SpriteSheet.GetSprite("pic_pay6"); // 中華電信手機付費
                case 91:
                case 97: return SpriteSheet.GetSprite("pic_pay4"); // 台灣大哥大手機付費
                case 99: return SpriteSheet.GetSprite("pic_pay5"); // 遠傳便利付
                case 102: return SpriteSheet.GetSprite("pic_pay2"); // Xsolla
                case 103: return SpriteSheet.GetSprite("pic_pay12"); // boku
                case 106: return SpriteSheet.GetSprite("pic_pay8"); // 免費MyCard
                case 124: return SpriteSheet.GetSprite("pic_pay15"); // Viettel
                case 131: return SpriteSheet.GetSprite("pic_pay17"); // Mofifone
                case 132: return SpriteSheet.GetSprite("pic_pay16"); // Vinaphone
                case 133: return SpriteSheet.GetSprite("pic_pay18"); // Fortumo
                case -201: // 便利付 
                case -200:  // 手機付費
                    return SpriteSheet.GetSprite("pic_pay19"); // 使用特別的介面配置 - 無icon
                default:
                    return SpriteSheet.GetSprite("empty");
            }
        }

        /// <summary>
        /// Four phone-billing codes map to -200 and four convenience-pay codes map to -201; every
        /// other code is returned unchanged. For example 141 gives -201, while 57 and 92 stay as
        /// they are.
        /// </summary>
        public static int GetGroup(int method)
        {
            switch (method)
            {
                case 97: // 台灣大哥大手機付費
                case 96: // 中華電信手機付費
                case 98: // 遠傳手機付費
                case 50: // 台灣之星手機付費
                    return -200;

                case 99: // 遠傳便利付
                case 104: // 台灣之星便利付
                case 89: // 台灣大哥大便利付
                case 141: // 中華電信便利付
                    return -201;

                default:
                    return method;
            }
        }

        /// <summary>
        /// Asks the platform for operator info on each call. It returns false when there is no info
        /// or no SimCode entry, and true only for the four listed operator codes.
        /// </summary>
        public static bool UseGroupButton()
        {
            var info = Platform.getDeviceOperator();
            if (info == null)
                return false;

            if (!info.ContainsKey("SimCode"))
                return false;

            var simCode = info["SimCode"];

            switch (simCode)
            {
                case "46601": // 遠傳 Far EasTone
                case "46692": // 中華電信 ChungHwa Telecom
                case "46697": // 台灣大哥大 Taiwan Mobile.
                case "46689": // 台灣之星 TStar
                    return true;

                default:
                    return false;
            }
        }

        #endregion
    }
}

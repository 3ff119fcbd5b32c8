/*
 * Declares an in-app purchase controller: Initialize, BuyProduct and RefreshPayItems sit beside
 * events for initialisation, refresh and purchase results, plus handlers for app pause and quit.
 */
using System;

namespace Ixvirex.Iap {
    internal interface IIapController {

        PayItemSetting PayItemSetting { get; }

        void Initialize();

        event Action<string> OnInitialized;

        event Action<string> OnInitializeFailed;

        void BuyProduct(IProductDefinition p);

        event Action<bool, IIapController> OnRefreshed;

        void RefreshPayItems();

        event Action<string> ProcessPurchase;

        event Action<string> OnPurchaseFailed;

        event Action OnPurchaseSuccess;

        void HandleAppPause(bool pause);

        void HandleAppQuit();
    }
}

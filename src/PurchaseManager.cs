/*
 * Wraps Unity IAP for two products: a non-consumable that removes ads and a consumable that adds
 * lives. Start begins initialization once. The store answers through OnInitialized, which stores
 * the controller and extensions that IsInitialized checks. BuyButton and ReSotreButton do nothing
 * until both are set. ProcessPurchase grants the reward: no-ads sets the NoAds pref to 100 and
 * closes the banner, and lives adds 9 through CountHp.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class PurchaseManager : MonoBehaviour, IStoreListener
{
    private GuangGaoManager _GuangGaoManager;
    private IStoreController mStoreController;//苹果or安卓的购物控制器
    private IExtensionProvider mExtensionProvider;//后台返回的苹果or安卓状态
    /// <summary>
    /// These strings must equal the product ids configured in the store. They are also the only
    /// BuyID values BuyButton accepts.
    /// </summary>
    string NoAds = "no_ad_4.99";
    string AddLifes = "Lifes_0.99";
    private ConfigurationBuilder builder;

    void Start()
    {
        _GuangGaoManager = GetComponent<GuangGaoManager>();
        if (mStoreController == null)
        {
            InitPurchasing();
        }
    }

    //下方是外部调取的方法
    public void InitPurchasing()//初始化商店
    {
        // Repeated calls after a successful initialization return here without registering the
        // products again.
        if (IsInitialized())
        {
            return;
        }
        // ConfigurationBuilder是一个商店的配置器
        builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
        builder.AddProduct(NoAds, ProductType.NonConsumable); //添加一个商品 第二个参数表示的是商品类型
        builder.AddProduct(AddLifes, ProductType.Consumable);
        UnityPurchasing.Initialize(this, builder); //将当前类和配置作为参数调用 初始化方法
    }

    public void BuyButton(string BuyID)//购买
    {
        print("按下购买按钮");
        if (IsInitialized())
        {
            Product product = null;
            // Any other BuyID leaves product null and ends in the failure log.
            if (BuyID == NoAds)
            {
                product = mStoreController.products.WithID(NoAds);   //根据ID在购物控制器中寻找订单
            }
            if (BuyID == AddLifes)
            {
                product = mStoreController.products.WithID(AddLifes);
            }
            if (product != null && product.availableToPurchase)
            {
                mStoreController.InitiatePurchase(product);
                Debug.Log(product.metadata.localizedPrice); //打印本地化价格
            }
            else
            {
                Debug.Log("失败");
            }
        }
    }

    public void ReSotreButton()//恢复购买
    {
        print("按下恢复购买按钮");
        if (!IsInitialized()) return;

        if (mExtensionProvider != null)
        {
            // Restoring is only attempted on iOS and macOS. On other platforms this method does
            // nothing.
            if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
            {
                IAppleExtensions appleExt = mExtensionProvider.GetExtension<IAppleExtensions>();
                appleExt.RestoreTransactions(result =>
                {
                    print("恢复购买成功");
                    // Sets the same flag value that a no-ads purchase sets.
                    PlayerPrefs.SetInt("NoAds", 100);
                });
            }
        }
    }

    //检查初始化值
    private bool IsInitialized()    //商店是否已经初始化
    {
        //两个对象不为空已经初始化
        return mStoreController != null && mExtensionProvider != null;
    }

    //当初始化成功的时候调用
    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        mStoreController = controller;
        mExtensionProvider = extensions;
    }

    //当初始化失败的时候调用
    public void OnInitializeFailed(InitializationFailureReason error)
    {
        Debug.Log("初始化失败：" + error);
    }

    //当商品购买失败的时候调用
    public void OnPurchaseFailed(Product i, PurchaseFailureReason p)
    {
        Debug.Log(i.definition.id + "\n" + p);
    }

    //当商品购买成功的时候调用
    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
    {
        // Ordinal comparison, so the id must match exactly, including case.
        if (String.Equals(e.purchasedProduct.definition.id, NoAds, StringComparison.Ordinal))
        {
            Debug.Log("价格:" + e.purchasedProduct.metadata.localizedPriceString);  //打印送去验证的价格
            Debug.Log(e.purchasedProduct.metadata.localizedTitle + e.purchasedProduct.metadata.localizedDescription);//打印商品标题和商品描述
            Debug.Log("交易号:" + e.purchasedProduct.definition.storeSpecificId);   //交易号根据苹果返回 商品结算的返回参数
            Debug.Log("回执单:" + e.purchasedProduct.receipt);//回执单可以知道是否拿到钱   //送去apple服务器验证 但unity并没有实现苹果的验证
            Debug.Log("商品的id号:" + e.purchasedProduct.transactionID);//商品的id号不是后台的id号  和订单交易号独立 
            Debug.Log("购买成功");
            PlayerPrefs.SetInt("NoAds", 100);
            _GuangGaoManager.CloseBanner();
        }

        if (String.Equals(e.purchasedProduct.definition.id, AddLifes, StringComparison.Ordinal))
        {
            Debug.Log("价格:" + e.purchasedProduct.metadata.localizedPriceString);  //打印送去验证的价格
            Debug.Log(e.purchasedProduct.metadata.localizedTitle + e.purchasedProduct.metadata.localizedDescription);//打印商品标题和商品描述
            Debug.Log("交易号:" + e.purchasedProduct.definition.storeSpecificId);   //交易号根据苹果返回 商品结算的返回参数
            Debug.Log("回执单:" + e.purchasedProduct.receipt);//回执单可以知道是否拿到钱   //送去apple服务器验证 但unity并没有实现苹果的验证
            Debug.Log("商品的id号:" + e.purchasedProduct.transactionID);//商品的id号不是后台的id号  和订单交易号独立 
            Debug.Log("购买成功");
            Manager._Manager.CountHp(9);
        }

        // Complete is returned for every product, matched or not, so the store treats the
        // transaction as finished and a consumable can be bought again.
        return PurchaseProcessingResult.Complete;
    }
}

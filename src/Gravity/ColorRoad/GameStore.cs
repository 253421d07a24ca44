/*
 * Plain configuration records for in-app purchases, store products, advertisement slots and ad
 * removal, holding fields only and no behaviour. Some fields carry an ExcelSerializer.DisplayName
 * attribute that attaches a display label to the field, while others carry none. ProductData
 * points at an item through ProductDataRef, which pairs a category with an item ID string.
 */
using System;
using System.Collections.Generic;

namespace Gravity.ColorRoad
{
    #region IAP配置
    public class IAPData
    {
        public string ID;
        public ItemReferenceData Item;
    }
    #endregion

    #region 商品配置

    public class ProductDataRef
    {
        public enum Category
        {
            /// <summary>
            /// RemoveAd is the only named value, so a category read from data can only match it or
            /// be an unnamed number cast to the enum.
            /// </summary>
            RemoveAd = 0,
        }
        public Category category;
        public string itemID;
    }


    public class ProductData
    {
        #region LEGACY
        /// <summary>
        /// None of the four fields in this region carries a display-name attribute, unlike the
        /// fields below them.
        /// </summary>
        public string productID;
        public string productName;
        public string appleAppStoreID;
        public string googlePlayID;
        #endregion

        [ExcelSerializer.DisplayName("物品引用")]
        public ProductDataRef itemRef;

        [ExcelSerializer.DisplayName("商品备注")]
        public string comment;

        [ExcelSerializer.DisplayName("默认价格")]
        public decimal defaultPrice;

        public int VIGamePayCode;
    }

    #endregion

    #region Advertisement配置

    public class AdvertisementItem
    {
        public string ItemID;
        public AdCategory Category;
        [ExcelSerializer.DisplayName("广告类型")]
        public AdsType ItemAdsType;
        [ExcelSerializer.DisplayName("广告ID")]
        public string AdSceneID;

        public string ItemIcon;

        /// <summary>
        /// Each limit is a pair: a flag that switches it on and the value it uses, here CountDown
        /// as a TimeSpan duration.
        /// </summary>
        [ExcelSerializer.DisplayName("是否启用倒计时")]
        public bool EnableCountdown;
        [ExcelSerializer.DisplayName("CD时间")]
        public TimeSpan CountDown;
        [ExcelSerializer.DisplayName("是否启用每日次数限制")]
        public bool EnableDailyCount;
        [ExcelSerializer.DisplayName("每天可用次数")]
        public int DailyCount;
        [ExcelSerializer.DisplayName("奖励物品")]
        public List<Reward> RewardItems;
        [ExcelSerializer.DisplayName("描述")]
        public string Description;
    }

    #endregion

    #region 去广告相关

    public class RemoveAdsItem
    {
        public string itemID;
        public int TargetPayment;
    }


    #endregion
}

/*
 * Builds promotion catalog objects from string-keyed dictionaries whose values are strings,
 * numbers, lists or nested dictionaries. PlayFabPromoItem describes one sellable product, and
 * PlayFabPromoItemSet describes a scheduled group of products referenced by ID. Both constructors
 * read each known key only when it is present and otherwise leave the field at its default.
 * Numbers are accepted either as numeric values or as numeric text, because each is turned into a
 * string with ToString and then parsed with TryParse. Display names are chosen by the system
 * language code, falling back to a "default" entry.
 */
using UnityEngine;
using System.Collections.Generic;
using Lanretor.Util;
using Lanretor.Config;

namespace Lanretor.PlayFab
{
    /// <summary>
    /// The constructor fills every field, and absent keys leave the defaults: null strings, zero
    /// numbers, the zero value of PromoItemType and an empty contents list.
    /// </summary>
    public class PlayFabPromoItem
    {
        public string productID;
        public string name;
        public PromoItemType type;
        public List<PlayFabGameContent> contents = new List<PlayFabGameContent>();
        public string virtualCurrency;
        public double virtualPrice;
        /// <summary>
        /// The nested dictionary is passed through unparsed, and it is null when the key is absent
        /// or its value is not a dictionary.
        /// </summary>
        public Dictionary<string, object> customData;
        /// <summary>
        /// This is 0 when the key is absent or its value does not parse as an integer.
        /// </summary>
        public int purchaseLimit;

        public PlayFabPromoItem(Dictionary<string, object> data)
        {
            object element;

            if (data.TryGetValue("product_id", out element))
            {
                productID = (string)element;
            }

            if (data.TryGetValue("type", out element))
            {
                // ToString lets the value arrive as a number or as text, so 1 and "1" are both
                // cast straight to the enum without checking for a defined member, while any other
                // text goes through GetPromoItemType.
                string typeStr = element.ToString();
                int typeInt;
                if (int.TryParse(typeStr, out typeInt))
                {
                    type = (PromoItemType)typeInt;
                } 
                else
                {
                    type = GetPromoItemType(typeStr);
                }
            }

            // The type has to be settled before this check, so currency and price are read only
            // for virtual items, and for a Real item any virtual_price is ignored and stays 0.
            if (type == PromoItemType.Virtual)
            {
                if (data.TryGetValue("virtual_currency", out element))
                {
                    virtualCurrency = (string)element;
                }

                if (data.TryGetValue("virtual_price", out element))
                {
                    string priceStr = element.ToString();
                    // If the price fails to parse, TryParse writes 0 to virtualPrice.
                    double.TryParse(priceStr, out virtualPrice);
                }
            }

            if (data.TryGetValue("purchase_limit", out element))
            {
                string purchaseLimitStr = element.ToString();
                int.TryParse(purchaseLimitStr, out purchaseLimit);
            }

            if (data.TryGetValue("name", out element)) 
            {
                // The value must be a dictionary keyed by language code, such as {"en": ...,
                // "default": ...}; the current system language is tried first, then "default", and
                // if neither key exists name stays null.
                var names = element as Dictionary<string, object>;
                var currentLanguage = SharedConfiguration.GetSystemLanguageCode();
                object nameElement;
                if (names.TryGetValue(currentLanguage, out nameElement)) 
                {
                    name = (string)nameElement;
                } 
                else if (names.TryGetValue("default", out nameElement)) 
                {
                    name = (string)nameElement;
                }
            }

            if (data.TryGetValue("contents", out element))
            {
                var cArr = element as List<object>;
                // Each entry must be a dictionary, which is handed to PlayFabGameContent to parse,
                // and the list order is kept.
                foreach (var entry in cArr)
                {
                    var content = entry as Dictionary<string, object>;
                    var contentObj = new PlayFabGameContent(content);
                    contents.Add(contentObj);
                }
            }

            if (data.TryGetValue("custom_data", out element))
            {
                customData = element as Dictionary<string, object>;
            }
        }

        /// <summary>
        /// Non-numeric type names are matched case-insensitively: "Real", "RM", "IAP" and
        /// "InAppPurchase" give Real, and any other string falls back to Virtual, so "iap" gives
        /// Real and "coins" gives Virtual.
        /// </summary>
        private PromoItemType GetPromoItemType(string typeString)
        {
            var lowerString = typeString.ToLower();

            if (lowerString.Equals("real") || lowerString.Equals("rm") || lowerString.Equals("iap") || lowerString.Equals("inapppurchase"))
            {
                return PromoItemType.Real;
            }

            return PromoItemType.Virtual;
        }
    }

    /// <summary>
    /// This is parsed the same way as PlayFabPromoItem, so missing or unparsable keys leave the
    /// fields at their defaults.
    /// </summary>
    public class PlayFabPromoItemSet
    {
        public string setID;
        public string name;
        public System.DateTime startDate;
        public System.DateTime endDate;
        /// <summary>
        /// The list holds product IDs only, and the constructor neither resolves them to items nor
        /// checks that they exist.
        /// </summary>
        public List<string> items = new List<string>();
        public PromoRepeatMode repeatMode;
        public string repeatSchedule;
        /// <summary>
        /// The constructor does not fill this list, so it starts empty.
        /// </summary>
        public List<string> activeItems = new List<string>();
        public double showDuration;
        public int showCount;
        public PromoSequenceMode sequenceMode;
        public PromoCycleMode cycleMode;
        public int purchaseLimitRepeat;
        public int purchaseLimitLifetime;

        // Runtime Info //
        public System.DateTime currentCycleStart;
        public System.DateTime currentCycleEnd;
        /// <summary>
        /// The constructor does not set these runtime fields, so lastShownIndex starts at 0 and the
        /// cycle bounds start at DateTime.MinValue.
        /// </summary>
        public int lastShownIndex;

        public PlayFabPromoItemSet(Dictionary<string, object> data)
        {
            object element;
         
            if (data.TryGetValue("set_id", out element))
            {
                setID = (string)element;
            }

            // The name is looked up by language the same way as in PlayFabPromoItem.
            if (data.TryGetValue("name", out element)) 
            {
                var names = element as Dictionary<string, object>;
                var currentLanguage = SharedConfiguration.GetSystemLanguageCode();
                object nameElement;
                if (names.TryGetValue(currentLanguage, out nameElement)) 
                {
                    name = (string)nameElement;
                } 
                else if (names.TryGetValue("default", out nameElement)) 
                {
                    name = (string)nameElement;
                }
            }

            if (data.TryGetValue("items", out element))
            {
                var productsDict = SingletonBehaviour<PlayFabPromoManager>.Instance.availablePromoItemsDict;
                var itemList = element as List<object>;
                // IDs are kept in list order, and duplicates are kept.
                foreach (var productID in itemList)
                {
                    items.Add((string)productID);
                }
            }

            if (data.TryGetValue("start_date", out element))
            {
                // A missing or unparsable date leaves DateTime.MinValue, and the text is parsed
                // under the current culture's rules.
                System.DateTime.TryParse((string)element, out startDate);
            }

            if (data.TryGetValue("end_date", out element))
            {
                System.DateTime.TryParse((string)element, out endDate);
            }

            if (data.TryGetValue("repeat_mode", out element))
            {
                // Only integer text or a number is accepted and cast to the enum; any other string
                // leaves the mode at its zero value, and cycle_mode and sequence_mode below are
                // handled the same way.
                var repeatModeStr = element.ToString();
                int repeatModeInt;
                if (int.TryParse(repeatModeStr, out repeatModeInt)) 
                {
                    repeatMode = (PromoRepeatMode)repeatModeInt;
                }
            }

            if (data.TryGetValue("repeat_schedule", out element))
            {
                // The schedule is stored as raw text, and nothing here interprets it.
                repeatSchedule = element.ToString();
            }

            if (data.TryGetValue("show_duration", out element))
            {
                var str = element.ToString();
                // The value is 0 when absent or unparsable, and its unit is not fixed by this
                // code.
                double.TryParse(str, out showDuration);
            }

            if (data.TryGetValue("show_count", out element))
            {
                var countStr = element.ToString();
                int.TryParse(countStr, out showCount);
            }

            if (data.TryGetValue("cycle_mode", out element))
            {
                var cycleModeStr = element.ToString();
                int cycleModeInt;
                if (int.TryParse(cycleModeStr, out cycleModeInt))
                {
                    cycleMode = (PromoCycleMode)cycleModeInt;
                }
            }

            if (data.TryGetValue("sequence_mode", out element))
            {
                var sequenceModeStr = element.ToString();
                int sequenceModeInt;
                if (int.TryParse(sequenceModeStr, out sequenceModeInt))
                {
                    sequenceMode = (PromoSequenceMode)sequenceModeInt;
                }
            }

            // The repeat and lifetime purchase caps are parsed separately, and each stays 0 when
            // its key is absent.
            if (data.TryGetValue("purchase_limit_repeat", out element))
            {
                var limitStr = element.ToString();
                int.TryParse(limitStr, out purchaseLimitRepeat);
            }

            if (data.TryGetValue("purchase_limit_lifetime", out element))
            {
                var limitStr = element.ToString();
                int.TryParse(limitStr, out purchaseLimitLifetime);
            }
        }
    }
}

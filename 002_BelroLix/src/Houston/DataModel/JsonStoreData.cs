/*
 * Mirrors the store catalogue JSON as plain nested classes with public fields, each named after
 * its JSON key. Categories, items, two kinds of store trade and promotions sit in top-level lists.
 * Every scalar, including amounts, prices and dates, stays a string for the caller to convert. The
 * two store kinds differ only in their for side: a single For product in PrimaryStore and an
 * ItemCollection in SecondaryStore.
 */
using System;
using System.Collections.Generic;

namespace BelroLix.Houston.DataModel
{
    /// <summary>
    /// The raw dynamic-store catalogue as the web API sends it; field names are the JSON keys and
    /// every value is a string.
    /// </summary>
    public class JsonStoreData
    {
        public class Param
        {
            public string key;
            public string value;
        }

        public class Item
        {
            public string item_id;
            public string type;
            public string title;
            public string description;
            public string min_version;
            public string max_version;
            /// <summary>
            /// The @ prefix lets the C# keyword serve as a field name, so the field still matches
            /// the params key.
            /// </summary>
            public List<Param> @params;
        }

        public class Item2
        {
            public string item_id;
            /// <summary>
            /// The amount is text, like every other value, so callers must parse it before
            /// counting.
            /// </summary>
            public string amount;
        }

        public class ItemCollection
        {
            public List<Item2> items;
        }

        public class Category
        {
            public string category_id;
            public string category_name;
            public string start_date;
            public string end_date;
        }

        public class For
        {
            public string product_id;
            public string type;
            public string title;
            public string description;
            public string price;
            /// <summary>
            /// The raw price and its display form are both strings; neither is converted here.
            /// </summary>
            public string formatted_price;
        }

        public class PrimaryStore
        {
            public string trade_id;
            public string icon;
            public string start_date;
            public string end_date;
            public string min_version;
            public string max_version;
            /// <summary>
            /// The for and get keys are C# keywords, hence the @ prefixes; the get side is an
            /// ItemCollection in both store kinds.
            /// </summary>
            public For @for;
            public ItemCollection @get;
            public List<string> category_ids;
            public List<string> args;
        }

        public class SecondaryStore
        {
            public string trade_id;
            public string icon;
            public string start_date;
            public string end_date;
            public string min_version;
            public string max_version;
            public ItemCollection @for;
            public ItemCollection @get;
            public List<string> category_ids;
            public List<string> args;
        }

        public class Promo
        {
            public string start_date;
            public string end_date;
            public string rebate;
            public string bonus;
            public string title;
            /// <summary>
            /// A promotion lists trades only by their id strings, with nothing here linking them to
            /// the store entries.
            /// </summary>
            public List<string> trade_ids;
        }

        public List<Category> category;
        public List<Item> items;
        public List<PrimaryStore> primaryStore;
        public List<Promo> promos;
        public List<SecondaryStore> secondaryStore;
        /// <summary>
        /// Views have no typed shape in this model, so consumers must check the runtime type of
        /// each entry.
        /// </summary>
        public List<object> views;
    }
}

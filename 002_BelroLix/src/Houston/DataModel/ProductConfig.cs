using System;

namespace BelroLix.Houston.DataModel
{
    /// <summary>
    /// Which product, portal and version the backend requests are made for.
    /// </summary>
    public class ProductConfig
    {
        public int id;
        public string portal;
        public string version;
    }
}

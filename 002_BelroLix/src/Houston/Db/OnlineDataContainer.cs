using System;
using BelroLix.Houston.DataModel;

namespace BelroLix.Houston.Db
{
    /// <summary>
    /// In-memory database shared by the REST services: product, environment, profile, save and
    /// raw store.
    /// </summary>
    public class OnlineDataContainer
    {
        public ProductConfig productConfig;
        public GameEnvironment gameEnvironment = new GameEnvironment();
        public ProfileData profileData = new ProfileData();
        public GameSaveData gameSave = new GameSaveData();
        public JsonStoreData storeData = new JsonStoreData();

        public OnlineDataContainer(int productId, string version, string portal)
        {
            productConfig = new ProductConfig();
            productConfig.id = productId;
            productConfig.version = version;
            productConfig.portal = portal;
        }
    }
}

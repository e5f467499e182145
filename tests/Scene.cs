using BelmeZa;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace AtlasMaker.Tests
{
    /// <summary>
    /// The scene that every test shares, set up once as the example's host does: the cache keeps static state for
    /// the life of the process, so there is one AtlasMakerCacheManager. Each test makes atlases of its own.
    /// </summary>
    internal static class Scene
    {
        public static readonly ListLogger s_Logger = new ListLogger();
        private static int s_AtlasCount;

        static Scene()
        {
            GameAssets.StartScene(s_Logger);
        }

        /// <summary>
        /// A new atlas with a name of its own; the best resolution is HD, index 1.
        /// </summary>
        public static GameAtlas Atlas()
        {
            return GameAssets.CreateAtlas("atlas" + ++s_AtlasCount);
        }

        public static GameImage Image(GameAtlas aAtlas, string aSpriteName)
        {
            return GameAssets.Spawn<GameImage>("image", aImage =>
            {
                aImage.m_Atlas = aAtlas;
                aImage.m_SpriteName = aSpriteName;
            });
        }

        /// <summary>
        /// The HD atlas data with its texture loaded, as the cache would leave them.
        /// </summary>
        public static AtlasData LoadedData(GameAtlas aAtlas)
        {
            aAtlas.GetEntry(1).Load();
            GameAssets.Frames();
            AtlasData vAtlasData = (AtlasData) aAtlas.GetEntry(1).target;
            vAtlasData.m_Texture.Load();
            GameAssets.Frames();
            return vAtlasData;
        }
    }
}

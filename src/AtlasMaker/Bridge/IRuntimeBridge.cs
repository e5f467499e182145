/*
 * Declares the contracts through which runtime services reach the atlas code: a bridge holding a
 * logger, an application data path, a main resolution reference name, and external asset loading
 * plus atlas data lookup.
 */
namespace BelmeZa.AtlasMaker.Bridge
{
    using BelmeZa.CommonInterface.RData;

    using UnityEngine;

    /// <summary>
    /// runtime get component을 catch 하여 넘겨줌
    /// </summary>
    public interface IRuntimeBridge
    {
        ILogger Logger { get; set; }

        IApplication Application { get; set; }

        IResolution Resolution { get; set; }

        IExternal External { get; set; }
    }

    public interface IApplication
    {
        string dataPath { get; }
    }

    public interface IResolution
    {
        string MainResolutionReferenceName { get; }
    }

    /// <summary>
    /// 외부에 있는 매서드를 넘겸주기 위함
    /// </summary>
    public interface IExternal
    {
        T GetAsset<T>(IRData aRData) where T : Object;

        T GetAsset<T>(IRData aRData, bool aDirectCast) where T : Object;

        Coroutine LoadAsset(IRData aRData);

        /// <summary>
        /// Atlas data is selected here by an enum index, while GetMainAtlasData takes only the
        /// atlas.
        /// </summary>
        AtlasData GetAtlasData(IAtlasIgloo aAtlas, int aEnumIndex);

        AtlasData GetMainAtlasData(IAtlasIgloo aAtlas);
    }
}

/*
 * Declares control over which cached atlases and sprites are kept persistent. Every setter and
 * remover has a version taking an atlas object and a version taking an atlas name. Each can apply
 * to the whole atlas, to a single sprite, or to a list of sprite names.
 */
namespace BelmeZa
{
    using System.Collections.Generic;

    public interface ICachePersistencyController
    {
        #region setter

        void SetPersistent(IAtlasIgloo aAtlas);

        void SetPersistent(string aAtlasName);

        void SetPersistent(IAtlasIgloo aAtlas, string aSpriteName);

        void SetPersistent(string aAtlasName, string aSpriteName);

        void SetPersistent(IAtlasIgloo aAtlas, IList<string> aSpriteNames);

        void SetPersistent(string aAtlasName, IList<string> aSpriteNames);

        #endregion // setter

        #region remover

        void RemovePersistency(IAtlasIgloo aAtlas);

        void RemovePersistency(string aAtlasName);

        void RemovePersistency(IAtlasIgloo aAtlas, string aSpriteName);

        void RemovePersistency(string aAtlasName, string aSpriteName);

        void RemovePersistency(IAtlasIgloo aAtlas, IList<string> aSpriteNames);

        void RemovePersistency(string aAtlasName, IList<string> aSpriteNames);

        #endregion // remover

        #region getter

        /// <summary>
        /// The queries have no list overload, so sprites are checked one at a time, by atlas object
        /// or by atlas name.
        /// </summary>
        bool IsPersistent(IAtlasIgloo aAtlas);

        bool IsPersistent(string aAtlasName);

        bool IsPersistent(IAtlasIgloo aAtlas, string aSpriteName);

        bool IsPersistent(string aAtlasName, string aSpriteName);

        #endregion // getter
    }
}

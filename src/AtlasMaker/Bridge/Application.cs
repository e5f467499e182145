/*
 * Exposes Unity's application data path through the IApplication interface.
 */
using UnityEngine;

namespace BelmeZa.AtlasMaker.Bridge
{
    public class Application : IApplication
    {
        public string dataPath
        {
            get { return UnityEngine.Application.dataPath; }
        }
    }
}

/*
 * Declares a selectable that exposes its colour block, its game object and a state change event.
 */
namespace BelmeZa
{
    using System;

    using UnityEngine;
    using UnityEngine.UI;

    public interface ISelectable
    {
        event Action<int, bool> StateUpdated;

        ColorBlock colors { get; }

        GameObject gameObject { get; }
    }
}

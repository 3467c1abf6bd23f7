/*
 * Enumerates BBAssetGroup values; None is member zero, so an unset field reads None, and Global
 * through MainMenu follow.
 */
using BeastBreaker.AssetManagement;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace BeastBreaker.AssetManagement
{
    public enum BBAssetGroup
    {
        None,
        Global,
        Battle,
        HomeBase,
        Map,
        Scoring,
        Dialogue,
        MainMenu
    }
}

/*
 * An empty Unity PropertyAttribute with no members; any effect comes from code that looks for it
 * on fields.
 */
using BeastBreaker.AssetManagement;
using DG.Tweening;
using Newtonsoft.Json;
using UnityEngine;
using BeastBreaker.Data;
using Promises;
using Unity.Properties;
using UnityEngine.InputSystem.UI;
using Galnefen;
using Object = UnityEngine.Object;

namespace BeastBreaker
{
    public class GameObjectTagAttribute : PropertyAttribute
    {
    }
}

/*
 * Serializable save record holding a single card definition string, written and read as JSON
 * through Newtonsoft.
 */
using BeastBreaker.Roguelike.Prototype;
using BeastBreaker.Users;
using Newtonsoft.Json;
using UnityEngine;

namespace Data.Nettle
{
    public class NettleCardSave
    {
        [JsonProperty]
        public string definition;
    }
}

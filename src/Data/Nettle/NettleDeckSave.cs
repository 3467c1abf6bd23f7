/*
 * Serializable deck save record with two float lists and a randomness int, shown in a fixed order
 * in the Odin inspector, plus a hidden int index.
 */
#pragma warning disable CS0108
namespace Data.Nettle {
  using System.Collections.Generic;
  using Sirenix.OdinInspector;
  using UnityEngine;

  public partial class NettleDeckSave {
    //: {"altName":"😎NettleDeckSave","order":1000}
    [PropertyOrder(0)]
    [PropertyTooltip("Бяки")]
    [InlineEditor][SerializeField]
    public List<float> items;

    //: {"altName":"Колода","order":1000,"flexible_list":{"active":true}}
    [PropertyOrder(1)]
    [PropertyTooltip("Колода")]
    [InlineEditor][SerializeField]
    public List<float> deck;

    //: {"altName":"Рандомность","order":1000}
    [PropertyOrder(2)]
    [PropertyTooltip("Рандомность")]
    [InlineEditor][SerializeField]
    public int randomness;


    /// <summary>
    /// Hidden from the inspector but still serialized, so its value is saved and restored without
    /// being editable there.
    /// </summary>
    [HideInInspector][SerializeField][PropertyOrder(10)]
    public int index;
  }
}

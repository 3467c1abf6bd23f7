/*
 * Exposes the asset GUID of an AssetReferenceDialogueData as a read-write property named
 * m_AssetGUID. Unity.Properties visitors can then read and set which asset the reference points
 * to.
 */
using System.Reflection;
using BeastBreaker.AssetManagement;
using Unity.Properties;
using UnityEngine.AddressableAssets;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for AssetReferenceDialogueData.
    /// </summary>
    class BeastBreaker_AssetManagement_AssetReferenceDialogueData_PropertyBag : ContainerPropertyBag<AssetReferenceDialogueData>
    {
        public BeastBreaker_AssetManagement_AssetReferenceDialogueData_PropertyBag()
        {
            AddProperty(new m_AssetGUID_Property());
        }

        class m_AssetGUID_Property : Property<AssetReferenceDialogueData, string>
        {
            /// <summary>
            /// Looked up once on AssetReference, because reflection with NonPublic does not return
            /// private fields declared on a base class when asked on a derived type.
            /// </summary>
            static readonly FieldInfo field = typeof(AssetReference).GetField("m_AssetGUID", BindingFlags.Instance | BindingFlags.NonPublic);
            public override string Name => "m_AssetGUID";
            public override bool IsReadOnly => false;
            public override string GetValue(ref AssetReferenceDialogueData container) => (string)field.GetValue(container);
            public override void SetValue(ref AssetReferenceDialogueData container, string value) => field.SetValue(container, value);
        }
    }
}

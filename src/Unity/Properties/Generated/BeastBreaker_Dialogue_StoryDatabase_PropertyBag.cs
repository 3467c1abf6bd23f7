/*
 * Lets Unity.Properties visitors read and replace the stories list of StoryDatabase through one
 * writable property named "stories". Registering the List<DialogueStory> bag first lets visitors
 * step into the individual stories.
 */
using System.Collections.Generic;
using BeastBreaker.Dialogue;
using Unity.Properties;

namespace Unity.Properties.Generated
{
    /// <summary>
    /// Property bag for StoryDatabase.
    /// </summary>
    class BeastBreaker_Dialogue_StoryDatabase_PropertyBag : ContainerPropertyBag<StoryDatabase>
    {
        public BeastBreaker_Dialogue_StoryDatabase_PropertyBag()
        {
            // Without this registration the stories list could be read as a whole, but its
            // DialogueStory items could not be visited.
            PropertyBag.RegisterList<StoryDatabase, List<DialogueStory>, DialogueStory>();
            AddProperty(new stories_Property());
        }

        class stories_Property : Property<StoryDatabase, List<DialogueStory>>
        {
            public override string Name => "stories";
            public override bool IsReadOnly => false;
            public override List<DialogueStory> GetValue(ref StoryDatabase container) => container.stories;
            public override void SetValue(ref StoryDatabase container, List<DialogueStory> value) => container.stories = value;
        }
    }
}

/*
 * Reads texts through the library's string resources: a trigger name must round-trip through its
 * string form, and a quantity description must translate.
 */
using QUADETOR.Remoting.Structures;
using QUADETOR.Structures;
using Xunit;

namespace ENVIS.Tests
{
    /// <summary>The library's own string resources (Lib/Resources/*.resx) are found and read.</summary>
    public class LibraryResourceTests
    {
        [Fact]
        public void TranslatedTexts_ComeFromTheLibraryResources()
        {
            string every = AlarmsTypes.TriggerAtToString(AlarmsTypes.TriggerAt.Every);
            Assert.Equal("Everytime record is created", every);
            // The text must parse back to the same trigger value.
            Assert.Equal(AlarmsTypes.TriggerAt.Every, AlarmsTypes.StringToTriggerAt(every));
            Assert.Equal("Per T 3 phase", QuantityDescriptAttribute.Translate("Per Tariff(3phase)"));
        }
    }
}

using Cyrofen.FensaVik.MediaImporter;
using Xunit;

namespace MediaImporter.Tests
{
    // AudioDiscImportDataModel derives from ImportDeviceDataModel, whose constructor creates a WPF
    // ListCollectionView, and the plug-in and its views are WPF objects: the model's defaults, its
    // quality list, ClearMediaItemList and the Import click can't run here. What the rip is handed
    // without them is the naming rule's number.
    public class AudioDiscTests
    {
        // ImportButton_Click hands the rip (int)NamingRule: the rip side reads these numbers, so a
        // reordered enum would name the ripped files by the wrong rule.
        [Fact]
        public void NamingRuleNumbersHandedToTheRipStayFixed()
        {
            Assert.Equal(new[] { 0, 1, 2, 3 }, new[]
            {
                (int)NamingRule.TRACKTITLE,
                (int)NamingRule.NUMBER_TRACKTITLE,
                (int)NamingRule.ARTIST_NUMBER_TRACKTITLE,
                (int)NamingRule.ALBUM_NUMBER_TRACKTITLE,
            });
        }
    }
}

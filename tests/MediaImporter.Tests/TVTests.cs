using Cyrofen.FensaVik.MediaImporter;
using UnifiedDeviceIOLib;
using Xunit;

namespace MediaImporter.Tests
{
    public class TVTests
    {
        [Fact]
        public void InputVideoSrcClassLabelsTheFourCardInputsAndDropsAnyOther()
        {
            // The card reports its tuner as ECapDevPCTvTuner; the plug-in recognises the tuner input
            // (channel buttons, first-run scan, frame rate) by ECDPCT_Tuner.
            InputVideoSrcClass tuner = InputVideoSrcClass.CreateInputVideoSrcClass(_ECapDevPhysicalConnectorType.ECapDevPCTvTuner);
            Assert.Equal("TV", tuner.Name);
            Assert.True(tuner.InputVideoSrc == _ECapDevPhysicalConnectorType.ECDPCT_Tuner);

            Assert.Equal("S-Video", InputVideoSrcClass.CreateInputVideoSrcClass(_ECapDevPhysicalConnectorType.ECapDevPCSvideo).Name);
            Assert.Equal("Composite", InputVideoSrcClass.CreateInputVideoSrcClass(_ECapDevPhysicalConnectorType.ECapDevPCVideoTuner).Name);
            Assert.Equal("Component (YPbPr)", InputVideoSrcClass.CreateInputVideoSrcClass(_ECapDevPhysicalConnectorType.ECapDevPCRcaAnalog).Name);
            // A connector the list does not offer (TVImportDataModel.SetVideoSource leaves it out).
            Assert.Null(InputVideoSrcClass.CreateInputVideoSrcClass((_ECapDevPhysicalConnectorType)100));
        }
    }
}

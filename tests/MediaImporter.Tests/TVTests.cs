/*
 * Checks that CreateInputVideoSrcClass gives a labelled input only for the tuner, S-Video, video
 * tuner and RCA analog connectors, and null for any other value.
 */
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
            Assert.Equal("TV", InputVideoSrcClass.CreateInputVideoSrcClass(_ECapDevPhysicalConnectorType.ECapDevPCTvTuner).Name);

            // The labels don't follow the connector names: the video tuner is labelled "Composite"
            // and RCA analog is labelled "Component (YPbPr)".
            Assert.Equal("S-Video", InputVideoSrcClass.CreateInputVideoSrcClass(_ECapDevPhysicalConnectorType.ECapDevPCSvideo).Name);
            Assert.Equal("Composite", InputVideoSrcClass.CreateInputVideoSrcClass(_ECapDevPhysicalConnectorType.ECapDevPCVideoTuner).Name);
            Assert.Equal("Component (YPbPr)", InputVideoSrcClass.CreateInputVideoSrcClass(_ECapDevPhysicalConnectorType.ECapDevPCRcaAnalog).Name);
            // A connector the list does not offer (TVImportDataModel.SetVideoSource leaves it out).
            Assert.Null(InputVideoSrcClass.CreateInputVideoSrcClass((_ECapDevPhysicalConnectorType)100));
        }
    }
}

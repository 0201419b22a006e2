/*
 * Checks the rules the converter keeps: files that fail, warnings about content that does not fit,
 * how base types are chosen, and which physical limits a signal's data type gets. Every import
 * goes through the fixture, which first empties the shared message list. That makes each Texts
 * call see only the messages of the last file. Message texts have the form "LdfImport
 * 103/50/<code>: <arguments>".
 */
namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Tests
{
    using System;
    using System.Linq;
    using torneTec.SystemDesk.Core;
    using torneTec.SystemDesk.Entities.Communication;
    using torneTec.SystemDesk.Entities.SoftwareSystems.Datatype;
    using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Internal;
    using torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Messages;
    using Xunit;

    /// <summary>
    /// The rules the conversion rests on: its errors and warnings, the base types and the physical limits.
    /// </summary>
    [Collection("Plugin")]
    public class LdfConverterRulesTests
    {
        private readonly PluginFixture fixture;

        public LdfConverterRulesTests(PluginFixture fixture)
        {
            this.fixture = fixture;
        }

        [Fact]
        public void RejectsABadFile()
        {
            Assert.Null(this.fixture.Import("SyntaxError.ldf"));
            // A syntax error gives null instead of results, and exactly one invalid-file message
            // whose text ends in ", 3".
            Assert.EndsWith(", 3", PluginFixture.Texts<InvalidLdfFileErrorMessage>().Single());

            // A file that cannot be read also gives null, with one unknown-error message.
            Assert.Null(this.fixture.Import("Missing.ldf"));
            Assert.Single(MessageForwarder.Messages.OfType<UnknownErrorWhileReadingFileErrorMessage>());

            // An empty path array is rejected with an ArgumentException.
            Assert.Throws<ArgumentException>(() => this.fixture.Plugin.Converter.Import(new string[0]));
        }

        [Fact]
        public void WarnsOfSignalsAndFramesThatDoNotFitAndSubmitsEachTextOnce()
        {
            LdfIntermediateResults results = this.fixture.Import("Warnings.ldf");

            Assert.NotNull(results);
            // Each array has a single element, so each warning is submitted once, with the
            // offending names and values as its arguments.
            Assert.Equal(new[] { "LdfImport 103/50/1010: Dup" }, PluginFixture.Texts<SignalNameNotUniqueWarningMessage>());
            Assert.Equal(new[] { "LdfImport 103/50/1017: HighId, 62" }, PluginFixture.Texts<LinFrameIdOutOfRangeWarningMessage>());
            Assert.Equal(new[] { "LdfImport 103/50/1064: Ghost, Unknown" }, PluginFixture.Texts<SignalReferenceInvalidWarningMessage>());
            Assert.Equal(new[] { "LdfImport 103/50/1060: NoLength" }, PluginFixture.Texts<FrameLengthNotSetWarningMessage>());
            Assert.Equal(new[] { "LdfImport 103/50/1061: 60, Late" }, PluginFixture.Texts<SignalInstanceStartPositionNotSetWarningMessage>());

            FrameValue[] frames = PluginFixture.Folder(results, "Frames").Frames.ToArray();
            // A frame without a length is still created, and it gets a length of 2.
            Assert.Equal(2, frames.Single(frame => frame.Name == "NoLength").FrameLength);
            SignalIPduValue tooLate = PluginFixture.Folder(results, "SignalIPdus").SignalIPdus.Single(pdu => pdu.Name == "TooLate");
            // A signal whose start position is not set is still mapped into its PDU, with a null
            // StartPosition.
            Assert.Null(tooLate.SignalToPduMappings.Single().StartPosition);
        }

        [Fact]
        public void WarnsOfEncodingsDefinedTwiceAndTurnsANonPositiveScaleIntoARationalConversion()
        {
            LdfIntermediateResults results = this.fixture.Import("Warnings.ldf");

            Assert.Equal(new[] { "LdfImport 103/50/1067: NegEnc" }, PluginFixture.Texts<MultipleEncodingTypesDefinedWarningMessage>());
            // The scale of -1 is rejected as a linear factor. The encoding is also reported as
            // defined twice.
            Assert.Equal(new[] { "LdfImport 103/50/1066: -1, NegEnc" }, PluginFixture.Texts<LinearConversionFactorInvalidWarningMessage>());
            SystemSignalValue late = PluginFixture.Folder(results, "SystemSignals").SystemSignals.Single(signal => signal.Name == "Late");
            RationalConversion conversion = (RationalConversion)late.DataType.Scaling.InternalToPhysConversion;
            // The coefficients run in increasing powers of the raw value: physical = (0 - 1·x +
            // 0·x²) / (1 + 0·x + 0·x²) = -x.
            Assert.Equal(new double[] { 0, -1, 0 }, conversion.Numerator);
            Assert.Equal(new double[] { 1, 0, 0 }, conversion.Denominator);
            // The limits come from the negated scale. A raw 0 gives the maximum of 0, and a raw
            // 100 gives the minimum of -100.
            Assert.Equal(-100, late.DataType.MinValue.Value);
            Assert.Equal(0, late.DataType.MaxValue.Value);
        }

        [Fact]
        public void ChoosesTheBaseTypeFromTheSignalLengthAndFromTheEncodingRange()
        {
            LdfIntermediateResults results = this.fixture.Import("Encodings.ldf");

            string[] baseTypes = PluginFixture.Folder(results, "SystemSignals").SystemSignals.Select(signal => signal.Name + ":" + signal.DataType.BaseType).ToArray();
            // The first four types follow the signal length: 8, 16 and 32 bits map to unsigned
            // types of the same width, and 64 bits becomes Double. The remaining types are taken
            // from the encoding range.
            Assert.Equal(new[] { "S8:UInt8", "S16:UInt16", "S32:UInt32", "S64:Double", "Signed:SByte", "Wide:UInt16", "Linear:UInt8", "Logical:UInt8" }, baseTypes);
        }

        [Fact]
        public void TakesThePhysicalLimitsFromALinearAndFromALogicalEncoding()
        {
            LdfIntermediateResults results = this.fixture.Import("Encodings.ldf");

            // Skip(6) depends on the signal order. Linear and Logical are the seventh and eighth
            // signals of Encodings.ldf.
            DataTypeValue[] dataTypes = PluginFixture.Folder(results, "SystemSignals").SystemSignals.Skip(6).Select(signal => signal.DataType).ToArray();
            Assert.Equal(new double[] { 25, 45 }, new[] { dataTypes[0].MinValue.Value, dataTypes[0].MaxValue.Value });
            // A linear encoding gives the limits 25 to 45 and a linear conversion.
            Assert.IsType<LinearConversion>(dataTypes[0].Scaling.InternalToPhysConversion);
            Assert.Equal(new double[] { 1, 3 }, new[] { dataTypes[1].MinValue.Value, dataTypes[1].MaxValue.Value });
            // A logical encoding gives the limits 1 to 3 and a symbolic conversion.
            Assert.IsType<SymbolicConversion>(dataTypes[1].Scaling.InternalToPhysConversion);
        }
    }
}

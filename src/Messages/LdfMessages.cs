using torneTec.SystemDesk.Core;
using torneTec.SystemDesk.Core.Messages;

namespace torneTec.SystemDesk.Plugins.ImportExport.LdfImport.Messages
{
    /// <summary>
    /// Class wrapping the warning message that the object named should have unique name.
    /// signal: The object named should have unique name.
    /// signal: There is already an object with the name 'name'.
    /// </summary>
    public class SignalNameNotUniqueWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SignalNameNotUniqueWarningMessage"/> class.
        /// </summary>
        public SignalNameNotUniqueWarningMessage(string signalName)
            : base()
        {
            // Every LdfImport message shares these module values and only MessageCode differs, so
            // a new message needs a code not already used in these files.
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            // 1010 is used for signals. Frames use 1011, uniqueness within one frame uses 1018,
            // and 'Signal name must be unique' uses 1062.
            MessageCode = 1010;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // Sole parameter. It fills the name slot in the text, so passing anything other than
            // the clashing name misreports the object.
            AddParameter(signalName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the object named should have unique name.
    /// frame: The object named should have unique name.
    /// frame: There is already an object with the name 'name'.
    /// </summary>
    public class FrameNameNotUniqueWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="FrameNameNotUniqueWarningMessage"/> class.
        /// </summary>
        public FrameNameNotUniqueWarningMessage(string frameName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            // Same wording as the signal variant at 1010, so the code is what tells which kind of
            // object clashed.
            MessageCode = 1011;
            DialogFormat = DialogFormat.MessageBoxSimple;

            AddParameter(frameName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that schedule tables are not supported.
    /// Schedule tables are not supported.
    /// </summary>
    public class ScheduleTablesNotSupportedWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ScheduleTablesNotSupportedWarningMessage"/> class.
        /// </summary>
        public ScheduleTablesNotSupportedWarningMessage()
            : base()
        {
            // Raised with no name attached, so the message cannot point at a particular schedule
            // table.
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1012;
            DialogFormat = DialogFormat.MessageBoxSimple;
            //no parameters for this message.
        }
    }

    /// <summary>
    /// Class wrapping the warning message that signal groups are not supported.
    /// Signal groups are not supported.
    /// </summary>
    public class SignalGroupsNotSupportedWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SignalGroupsNotSupportedWarningMessage"/> class.
        /// </summary>
        public SignalGroupsNotSupportedWarningMessage()
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1013;
            DialogFormat = DialogFormat.MessageBoxSimple;
            //no parameters for this message.
        }
    }

    /// <summary>
    /// Class wrapping the warning message that a signal cannot be imported due to mapping problems.
    /// ldf: Signal-to-node mapping failed for signal '&lt;0&gt;', error message: &lt;1&gt;.
    /// </summary>
    public class SignalImportNotPossibleWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SignalImportNotPossibleWarningMessage"/> class.
        /// </summary>
        public SignalImportNotPossibleWarningMessage(string signalName, string error)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1014;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // Order matters: signalName fills <0> and error fills <1>. Swapping them puts the
            // error text where the signal name belongs.
            AddParameter(signalName);
            AddParameter(error);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the node names do not match.
    /// ldf: Different node names for frame IPdu and signal found in frame '&lt;0&gt;'!
    /// IPdu Tx node is: '&lt;1&gt;'.
    /// Signal '&lt;2&gt;' Tx node is: '&lt;3&gt;'.
    /// </summary>
    public class TxNodeMismatchWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="TxNodeMismatchWarningMessage"/> class.
        /// </summary>
        public TxNodeMismatchWarningMessage(string frameName, string txNodeNameFrameIPdu,
            string signalName, string txNodeNameSignal)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1015;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // The four values fill <0> to <3> in call order. Swapping the two node names would
            // report each one against the wrong object.
            AddParameter(frameName);
            AddParameter(txNodeNameFrameIPdu);
            AddParameter(signalName);
            AddParameter(txNodeNameSignal);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the LIN frame was not created or controller names
    /// do not match.
    /// ldf: Cannot create IPdu-to-node mapping in frame '&lt;0&gt;'. Check if the LIN frame for this mapping exists.
    /// Check if the controller name for node '&lt;1&gt;' and all of its signals match with the imported node name!
    /// </summary>
    public class CannotAddIPduReferenceToNetworkNodeWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="CannotAddIPduReferenceToNetworkNodeWarningMessage"/> class.
        /// </summary>
        public CannotAddIPduReferenceToNetworkNodeWarningMessage(string frameName, string networkNodeName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1016;
            DialogFormat = DialogFormat.MessageBoxSimple;


            // frameName fills <0> and networkNodeName fills <1>, the node whose controller and
            // signal names the text asks to compare.
            AddParameter(frameName);
            AddParameter(networkNodeName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the LIN frame ID is out of range.
    /// ldf: Frame '&lt;0&gt;'. ID is out of range '&lt;1&gt;'!
    /// </summary>
    public class LinFrameIdOutOfRangeWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="LinFrameIdOutOfRangeWarningMessage"/> class.
        /// </summary>
        public LinFrameIdOutOfRangeWarningMessage(string frameName, int frameId)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1017;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // The text shows the rejected ID but not the allowed range; for example, frame 'F1'
            // with ID 70 reads as Frame 'F1'. ID is out of range '70'!
            AddParameter(frameName);
            AddParameter(frameId.ToString());
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the signal name must be unique within the LIN frame.
    /// ldf: Signal name '&lt;0&gt;' must be unique in LIN frame '&lt;1&gt;'!
    /// </summary>
    public class SignalNameInFrameMustBeUniqueWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SignalNameInFrameMustBeUniqueWarningMessage"/> class.
        /// </summary>
        public SignalNameInFrameMustBeUniqueWarningMessage(string signalName,
            string frameName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1018;
            DialogFormat = DialogFormat.MessageBoxSimple;


            // Constructor order matches the text: the signal goes into <0>, and the frame in which
            // it repeats goes into <1>.
            AddParameter(signalName);
            AddParameter(frameName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the network node name already exists.
    /// ldf: Network node name '&lt;0&gt;' already exists!
    /// </summary>
    public class NetworkNodeNameAlreadyExistsWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="NetworkNodeNameAlreadyExistsWarningMessage"/> class.
        /// </summary>
        public NetworkNodeNameAlreadyExistsWarningMessage(string networkNodeName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1019;
            DialogFormat = DialogFormat.MessageBoxSimple;


            AddParameter(networkNodeName);
        }
    }

    /// <summary>
    /// Class wrapping the custom error message.
    /// ldf: Invalid LDF file!
    /// (&lt;0&gt; in line &lt;1&gt;)
    /// </summary>
    public class InvalidLdfFileErrorMessage : ErrorMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InvalidLdfFileErrorMessage"/> class.
        /// </summary>
        /// <param name="error">
        /// The error text.
        /// </param>
        /// <param name="line">
        /// The line number.
        /// </param>
        public InvalidLdfFileErrorMessage(string error, int line)
            : base()
        {
            // Error rather than warning, as are 1021 to 1024 and 1068, unlike most messages in
            // this file.
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1020;
            DialogFormat = DialogFormat.MessageBoxSimple;

            AddParameter(error);
            AddParameter(line.ToString());
        }
    }

    /// <summary>
    /// Class wrapping the custom error message.
    /// ldf: Error while reading LDF file: &lt;0&gt;
    /// </summary>
    public class FileReadingErrorMessage : ErrorMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="FileReadingErrorMessage"/> class.
        /// </summary>
        /// <param name="errorMessage">
        /// The error text.
        /// </param>
        public FileReadingErrorMessage(string errorMessage)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            // 1068 lies outside the 1020 to 1024 block that the other reading errors use, but it
            // clashes with no code in these files.
            MessageCode = 1068;
            DialogFormat = DialogFormat.MessageBoxSimple;

            AddParameter(errorMessage);
        }
    }

    /// <summary>
    /// Class wrapping the custom warning message.
    /// ldf: '&lt;0&gt;' '&lt;1&gt;': &lt;2&gt;
    /// </summary>
    public class FileReadingWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="FileReadingWarningMessage"/> class.
        /// </summary>
        /// <param name="elementName">
        /// The element name (parameter 0)
        /// </param>
        /// <param name="elementType">
        /// The element type (parameter 1)
        /// </param>
        /// <param name="message">
        /// The message (parameter 2)
        /// </param>
        public FileReadingWarningMessage(string elementName, string elementType, string message)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1069;
            DialogFormat = DialogFormat.MessageBoxSimple;
            
            // Order is fixed by the text '<0>' '<1>': <2>, giving element name, then element type,
            // then message, matching the parameter numbers in the doc comment.
            AddParameter(elementName);
            AddParameter(elementType);
            AddParameter(message);
        }
    }

    /// <summary>
    /// Class wrapping the error message that the import was
    /// aborted by the user (no options chosen-e.g. user clicks cancel button.)
    /// Import aborted by user!
    /// </summary>
    public class ImportAbortedByUserErrorMessage : ErrorMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ImportAbortedByUserErrorMessage"/> class.
        /// </summary>
        public ImportAbortedByUserErrorMessage()
            : base()
        {
            // Fixed text with no parameters. Cancelling is reported at error level, like the other
            // import failures.
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1021;
            DialogFormat = DialogFormat.MessageBoxSimple;
            //no parameters.
        }
    }

    /// <summary>
    /// Class wrapping the error message that the frame dlc length was not set.
    /// ldf: Length of &lt;0&gt; byte for frame '&lt;1&gt;' must be set!
    /// </summary>
    public class FrameLengthNotSetErrorMessage : ErrorMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="FrameLengthNotSetErrorMessage"/> class.
        /// </summary>
        public FrameLengthNotSetErrorMessage(int frameLength, string frameName)
            : base()
        {
            // Error variant. FrameLengthNotSetWarningMessage (1060) covers a missing frame length
            // where a default value is used instead.
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1022;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // Length first, then name: (8, "F1") reads as Length of 8 byte for frame 'F1' must be
            // set!
            AddParameter(frameLength.ToString());
            AddParameter(frameName);
        }
    }

    /// <summary>
    /// Class wrapping the error message that the signal length was not set.
    /// ldf: Length of &lt;0&gt; bit for signal '&lt;1&gt;' must be set!
    /// </summary>
    public class SignalLengthNotSetErrorMessage : ErrorMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SignalLengthNotSetErrorMessage"/> class.
        /// </summary>
        public SignalLengthNotSetErrorMessage(int signalLength, string signalName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1023;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // Same order as the frame variant, but the unit is bits: (4, "S1") reads as Length of
            // 4 bit for signal 'S1' must be set!
            AddParameter(signalLength.ToString());
            AddParameter(signalName);
        }
    }

    /// <summary>
    /// Class wrapping the custom error message.
    /// ldf: Unknown error occured while reading file.
    /// </summary>
    public class UnknownErrorWhileReadingFileErrorMessage : ErrorMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="UnknownErrorWhileReadingFileErrorMessage"/> class.
        /// </summary>
        public UnknownErrorWhileReadingFileErrorMessage()
            : base()
        {
            // Catch-all with fixed text. FileReadingErrorMessage (1068) carries an error text and
            // InvalidLdfFileErrorMessage (1020) carries a line number.
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1024;
            DialogFormat = DialogFormat.MessageBoxSimple;

            //no params!
        }
    }

    /// <summary>
    /// Class wrapping the question message on whether to override existing objects.
    /// ldf: Do you want to override existing objects?
    /// </summary>
    public class OverrideExistingObjectsQuestionMessage : QuestionMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="OverrideExistingObjectsQuestionMessage"/> class.
        /// </summary>
        public OverrideExistingObjectsQuestionMessage()
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1030;
            // The only message here that offers yes, no and cancel; every other message uses a
            // simple box.
            DialogFormat = DialogFormat.MessageBoxYesNoCancel;

            //no parameters for this message.
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the length of frame is not set.
    /// ldf: Length of '&lt;0&gt;' frame is not set! Default value will be used.
    /// </summary>
    public class FrameLengthNotSetWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="FrameLengthNotSetWarningMessage"/> class.
        /// </summary>
        public FrameLengthNotSetWarningMessage(string frameName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            // Warning level, because a default length is applied; compare the error at 1022, which
            // demands that the length be set.
            MessageCode = 1060;
            DialogFormat = DialogFormat.MessageBoxSimple;

            AddParameter(frameName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the signal instance start position is not set.
    /// ldf: Signal instance start position '&lt;0&gt;' of another signal
    /// doesn't fit in the frame! Signal will be dropped: &lt;1&gt;.
    /// </summary>
    public class SignalInstanceStartPositionNotSetWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SignalInstanceStartPositionNotSetWarningMessage"/> class.
        /// </summary>
        public SignalInstanceStartPositionNotSetWarningMessage(int startPosition, string signalName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1061;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // The start position goes in first as text, followed by the name of the signal that
            // the text says will be dropped.
            AddParameter(startPosition.ToString());
            AddParameter(signalName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the signal name must be unique.
    /// ldf: Signal name must be unique '&lt;0&gt;'!
    /// </summary>
    public class SignalNameMustBeUniqueWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SignalNameMustBeUniqueWarningMessage"/> class.
        /// </summary>
        public SignalNameMustBeUniqueWarningMessage(string signalName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            // Wording differs from 1010 and 1018; pick the code whose text fits the case, since
            // all three are about signal name uniqueness.
            MessageCode = 1062;
            DialogFormat = DialogFormat.MessageBoxSimple;

            AddParameter(signalName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that scaling differentiation is not possible.
    /// ldf: Scaling differentiation not possible,
    /// too many signal encoding types attached &lt;0&gt;.
    /// </summary>
    public class ScalingDifferentiationNotPossibleWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ScalingDifferentiationNotPossibleWarningMessage"/> class.
        /// </summary>
        public ScalingDifferentiationNotPossibleWarningMessage(object encodingName)
            : base()
        {
            // The one constructor here that takes an object; ToString is called on it directly, so
            // a null argument throws NullReferenceException.
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1063;
            DialogFormat = DialogFormat.MessageBoxSimple;

            AddParameter(encodingName.ToString());
        }
    }

    /// <summary>
    /// Class wrapping the warning message that multiple encoding types are defined.
    /// ldf: Multiple encoding types defined for '&lt;0&gt;'. 
    /// Please make sure to use appropriate signal encodings between ILRM and ECUs.
    /// </summary>
    public class MultipleEncodingTypesDefinedWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="MultipleEncodingTypesDefinedWarningMessage"/> class.
        /// </summary>
        public MultipleEncodingTypesDefinedWarningMessage(string encodingName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            // Only warns about several encoding types; MixedSignalEncodingWarningMessage (1070) is
            // the one whose text says the signal is ignored.
            MessageCode = 1067;
            DialogFormat = DialogFormat.MessageBoxSimple;

            AddParameter(encodingName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the signal reference is invalid.
    /// ldf: Signal reference invalid for signal '&lt;0&gt;'
    /// in subscription &lt;1&gt;!
    /// </summary>
    public class SignalReferenceInvalidWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="SignalReferenceInvalidWarningMessage"/> class.
        /// </summary>
        public SignalReferenceInvalidWarningMessage(string signalName, string elementName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1064;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // signalName fills <0>, and elementName fills the subscription slot <1>.
            AddParameter(signalName);
            AddParameter(elementName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the controller for a conditional change NAD
    /// command in a schedule table was not found.
    /// </summary>
    public class ConditionalChangeNadControllerNotFoundWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ConditionalChangeNadControllerNotFoundWarningMessage"/> class.
        /// </summary>
        public ConditionalChangeNadControllerNotFoundWarningMessage(string scheduleTableName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1065;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // Only the schedule table name is passed, so the message does not name the controller
            // that was not found.
            AddParameter(scheduleTableName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the conversion factor is invalid.
    /// ldf: Conversion factor &lt;0&gt; invalid for signal encoding type &lt;1&gt;!
    /// </summary>
    public class LinearConversionFactorInvalidWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="LinearConversionFactorInvalidWarningMessage"/> class.
        /// </summary>
        public LinearConversionFactorInvalidWarningMessage(double factor, string signalEncodingName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            MessageCode = 1066;
            DialogFormat = DialogFormat.MessageBoxSimple;

            // double.ToString() follows the current culture, so a factor of 0.5 may be shown as
            // 0,5. The factor fills <0> and the encoding name fills <1>.
            AddParameter(factor.ToString());
            AddParameter(signalEncodingName);
        }
    }

    /// <summary>
    /// Class wrapping the warning message that the signal encoding cannot be differentiated.
    /// ldf: Mixed signal encodings (algebraic and logical) attached to
    /// signal '&lt;0&gt;', ignoring this signal!
    /// </summary>
    public class MixedSignalEncodingWarningMessage : WarningMessage
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="MixedSignalEncodingWarningMessage"/> class.
        /// </summary>
        /// <param name="encodingName">
        /// Name of the encoding.
        /// </param>
        public MixedSignalEncodingWarningMessage(string encodingName)
            : base()
        {
            ModuleName = "LdfImport";
            MainModuleNumber = 103;
            SubModuleNumber = 50;
            // 1070 is the highest code in these files. Per the text the signal is ignored, yet it
            // is reported as a warning, not an error.
            MessageCode = 1070;
            DialogFormat = DialogFormat.MessageBoxSimple;

            AddParameter(encodingName);
        }
    }
}

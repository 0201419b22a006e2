// Stand-in for the host program (torneTec.SystemDesk): its import framework, plain enough to load and drive
// an import plug-in: file, conversion, result view, distribution.
namespace torneTec.SystemDesk.ImportExportBasics
{
    using System.Collections.Generic;
    using System.Windows.Forms;
    using torneTec.SystemDesk.Components.DialogManager;
    using torneTec.SystemDesk.Core;
    using torneTec.SystemDesk.Core.MessageHelper;
    using torneTec.SystemDesk.Entities.EntityFoundation.Core;

    /// <summary>
    /// The file an import reads: the file dialog's filter and the file name the host hands it.
    /// </summary>
    public class FileSelector
    {
        /// <summary>Gets or sets the file dialog filter.</summary>
        public string Filter { get; set; }

        /// <summary>Gets or sets the file to import (null until chosen).</summary>
        public string FileName { get; set; }
    }

    /// <summary>
    /// Base of an import plug-in: the host sets its target and runs it.
    /// </summary>
    public abstract class ImportBase
    {
        /// <summary>The caption shown by the host.</summary>
        protected string caption;

        /// <summary>The description shown by the host.</summary>
        protected string description;

        /// <summary>The status line text.</summary>
        protected string statusLineText;

        /// <summary>The tool tip.</summary>
        protected string toolTip;

        /// <summary>The plug-in name; defaults to the assembly name.</summary>
        protected string name;

        private readonly List<RawMessage> messages = new List<RawMessage>();

        private int progressSteps;

        /// <summary>
        /// Initializes the import.
        /// </summary>
        protected ImportBase()
        {
            this.ImportFileSelector = new FileSelector();
            this.name = this.GetType().Assembly.GetName().Name;
        }

        /// <summary>Gets the caption.</summary>
        public string Caption
        {
            get { return this.caption; }
        }

        /// <summary>Gets the description.</summary>
        public string Description
        {
            get { return this.description; }
        }

        /// <summary>Gets the status line text.</summary>
        public string StatusLineText
        {
            get { return this.statusLineText; }
        }

        /// <summary>Gets the tool tip.</summary>
        public string ToolTip
        {
            get { return this.toolTip; }
        }

        /// <summary>Gets the name.</summary>
        public string Name
        {
            get { return this.name; }
        }

        /// <summary>Gets or sets the element imported into.</summary>
        public BaseElement ImportTarget { get; set; }

        /// <summary>Gets the dialog manager (the stand-in has none).</summary>
        public IDialogManager RpDialogManager
        {
            get { return null; }
        }

        /// <summary>Gets or sets the converter.</summary>
        public ConverterBase Converter { get; protected set; }

        /// <summary>Gets or sets the distributor.</summary>
        public DataDistributor Distributor { get; protected set; }

        /// <summary>Gets or sets the result viewer.</summary>
        public IntermediateResultViewer ResultViewer { get; protected set; }

        /// <summary>Gets or sets the file selector.</summary>
        public FileSelector ImportFileSelector { get; protected set; }

        /// <summary>
        /// Determines whether the plug-in can import into <paramref name="importTarget"/>.
        /// </summary>
        /// <param name="importTarget">The target.</param>
        /// <param name="hint">The hint (null if none).</param>
        /// <returns>True when it can.</returns>
        public abstract bool CanImport(BaseElement importTarget, object hint);

        /// <summary>
        /// Runs the import: file (asked for with a file dialog when none is set), conversion, result view,
        /// distribution; false at the first step that fails.
        /// </summary>
        /// <param name="hint">The hint (null if none).</param>
        /// <param name="messages">This import's messages.</param>
        /// <returns>True on success.</returns>
        public virtual bool DoImport(object hint, out SubmittedMessageAdapter messages)
        {
            messages = this.StartImport();
            if (string.IsNullOrEmpty(this.ImportFileSelector.FileName))
            {
                using (OpenFileDialog dialog = new OpenFileDialog { Filter = this.ImportFileSelector.Filter })
                {
                    if (dialog.ShowDialog() != DialogResult.OK)
                    {
                        return false;
                    }

                    this.ImportFileSelector.FileName = dialog.FileName;
                }
            }

            IntermediateResults results = this.Converter.Import(new[] { this.ImportFileSelector.FileName });
            return results != null && this.ResultViewer.ShowResults(results) && this.Distributor.Distribute();
        }

        /// <summary>
        /// Runs the import without dialogs: conversion of the set file, then distribution.
        /// </summary>
        /// <param name="hint">The hint (null if none).</param>
        /// <param name="messages">This import's messages.</param>
        /// <returns>True on success.</returns>
        public virtual bool DoImportNonInteractive(object hint, out SubmittedMessageAdapter messages)
        {
            messages = this.StartImport();
            if (string.IsNullOrEmpty(this.ImportFileSelector.FileName))
            {
                return false;
            }

            return this.Converter.Import(new[] { this.ImportFileSelector.FileName }) != null && this.Distributor.Distribute();
        }

        /// <summary>
        /// Counts one progress step.
        /// </summary>
        public void DoProgressImport()
        {
            this.progressSteps++;
        }

        /// <summary>
        /// Submits a message and keeps it for this import.
        /// </summary>
        /// <param name="message">The message.</param>
        public void SubmitMessage(RawMessage message)
        {
            message.Submit();
            this.messages.Add(message);
        }

        private SubmittedMessageAdapter StartImport()
        {
            this.messages.Clear();
            this.progressSteps = 0;
            return new SubmittedMessageAdapter(this.messages);
        }
    }

    /// <summary>
    /// Converts the import files into intermediate results.
    /// </summary>
    public abstract class ConverterBase
    {
        /// <summary>The conversion context.</summary>
        protected ConversionContextBase conversionContext;

        /// <summary>
        /// Converts the files.
        /// </summary>
        /// <param name="importFiles">The files.</param>
        /// <returns>The results, or null on failure.</returns>
        public abstract IntermediateResults Import(string[] importFiles);
    }

    /// <summary>
    /// The state of one conversion.
    /// </summary>
    public abstract class ConversionContextBase
    {
        /// <summary>Gets or sets the results.</summary>
        public IntermediateResults Results { get; set; }

        /// <summary>
        /// Clears the state.
        /// </summary>
        public abstract void Clear();
    }

    /// <summary>
    /// The result of a conversion, before it is distributed.
    /// </summary>
    public abstract class IntermediateResults
    {
        /// <summary>
        /// Starts anew.
        /// </summary>
        public abstract void Clear();
    }

    /// <summary>
    /// Distributes intermediate results into the import target.
    /// </summary>
    public abstract class DataDistributor
    {
        /// <summary>The results.</summary>
        protected IntermediateResults intermediateResults;

        /// <summary>The import.</summary>
        protected ImportBase parent;

        /// <summary>
        /// Initializes the distributor.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <param name="parent">The import.</param>
        protected DataDistributor(IntermediateResults results, ImportBase parent)
        {
            this.intermediateResults = results;
            this.parent = parent;
        }

        /// <summary>
        /// Distributes the results.
        /// </summary>
        /// <returns>True on success.</returns>
        public abstract bool Distribute();
    }

    /// <summary>
    /// Shows intermediate results to the user.
    /// </summary>
    public abstract class IntermediateResultViewer
    {
        /// <summary>
        /// Shows the results.
        /// </summary>
        /// <param name="results">The results.</param>
        /// <returns>True to go on and distribute.</returns>
        public abstract bool ShowResults(IntermediateResults results);
    }
}

namespace torneTec.SystemDesk.Components.DialogManager
{
    /// <summary>
    /// The host's dialog manager.
    /// </summary>
    public interface IDialogManager
    {
    }
}

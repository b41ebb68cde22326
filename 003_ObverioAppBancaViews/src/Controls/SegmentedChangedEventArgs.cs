/*
 * Event data reporting a selected option of a segmented control by both number and text, supplied
 * together through the constructor.
 */
using System;

namespace Obverio.App.Banca.Views.Controls
{
	public class SegmentedChangedEventArgs : EventArgs
    {
        public int OptionSelectedNumber { get; set; }

		public string OptionSelectedText { get; set; }

		public SegmentedChangedEventArgs(int optionSelectedNumber, string optionSelectedText)
		{
			OptionSelectedNumber = optionSelectedNumber;
			OptionSelectedText = optionSelectedText;
		}
	}
}

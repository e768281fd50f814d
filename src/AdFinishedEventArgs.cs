/*
 * Event data for a finished ad: click, completed view, watched and total time.
 */
using System;

public class AdFinishedEventArgs : EventArgs {
    public AdFinishedEventArgs() { }

    public bool WasCallToActionClicked { get; set; }
    public bool IsCompletedView { get; set; }
	public double TimeWatched { get; set; }
	public double TotalDuration { get; set; }
}

/*
 * Progress states for a progress bar and a taskbar thumbnail. The thumbnail values run from zero,
 * then powers of two.
 */
namespace MelveLin.w7
{
    public enum ProgressBarState
    {
        /// <summary>
        /// There is no zero member, so a default-initialised ProgressBarState matches no named
        /// value.
        /// </summary>
        Normal = 1,
        Error = 2,
        Pause = 3
    }

    public enum ThumbnailProgressState
    {
        NoProgress = 0,
        Indeterminate = 1,
        Normal = 2,
        Error = 4,
        Paused = 8
    }
}

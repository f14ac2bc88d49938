namespace Galvetix.Welnotra.App.Cells {
    /// <summary>
    /// Enum values representing the states of the pro upgrade toggle.
    /// </summary>
    public enum ProToggleStatus {
        /// <summary>
        /// Off is the default zero value, distinct from Disabled.
        /// </summary>
        Off,
        Enabled,
        Disabled,
    }

    /// <summary>
    /// Enum values representing the states of the trial.
    /// </summary>
    public enum TrialStatus {
        /// <summary>
        /// NotStarted is the zero default, so unset fields read as not started.
        /// </summary>
        NotStarted,
        Active,
        Expired,
    }
}

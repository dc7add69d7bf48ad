using System;

namespace strange.extensions.context.api
{
    [Flags]
    public enum ContextStartupFlags
    {
        /// <summary>
        /// Means no flag set; MANUAL_MAPPING | MANUAL_LAUNCH gives 3.
        /// </summary>
        AUTOMATIC = 0,
        //Rules for mapping to views must be created directly by the user.
        MANUAL_MAPPING = 1,
        //Will launch CONTEXT_START upon mapping a View, rather than upon Context construction.
        MANUAL_LAUNCH = 2
    }
}

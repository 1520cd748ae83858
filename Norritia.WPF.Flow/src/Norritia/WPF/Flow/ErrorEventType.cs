using System;

namespace Norritia.WPF.Flow
{
    /// <summary>
    /// Type of error event
    /// </summary>
    public enum ErrorEventType
    {
        /// <summary>
        /// The error is about multilink (several links has the same Start and End nodes)
        /// </summary>
        MultilinkError,
        /// <summary>
        /// The error is about reflexive link
        /// </summary>
        ReflexiveError,
        /// <summary>
        /// The error is about incoming link
        /// </summary>
        IncomingLinkError,
        /// <summary>
        /// The error is about outgoing link
        /// </summary>
        OutgoingLinkError
    }
}

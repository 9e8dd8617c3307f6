/*
 * Defines the two enums that the notification contracts exchange: the state of one notification,
 * and the kind of change that is pushed to clients together with a list of ids.
 */
using System;
namespace Torritix.Foundation.Plugins.Notification
{
    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public enum NotificationActionState
    {
        /// <summary>
        /// Members take implicit values from 0 in declaration order, so Unknown is the default of
        /// any unset field such as NotificationItem.ActionState, and inserting a member shifts the
        /// numbers of every member after it.
        /// </summary>
        [System.Runtime.Serialization.EnumMember]
        Unknown,

        [System.Runtime.Serialization.EnumMember]
        Active,
        [System.Runtime.Serialization.EnumMember]
        Completed,
        [System.Runtime.Serialization.EnumMember]
        Dismissed,
        [System.Runtime.Serialization.EnumMember]
        Archived,
        [System.Runtime.Serialization.EnumMember]
        Inactive,
        [System.Runtime.Serialization.EnumMember]
        Deleted,
    }

    [Serializable]
    [System.Runtime.Serialization.DataContract]
    public enum NotificationChangeType
    {
        [System.Runtime.Serialization.EnumMember]
        New,
        [System.Runtime.Serialization.EnumMember]
        Reactive,
        [System.Runtime.Serialization.EnumMember]
        Archive,
        [System.Runtime.Serialization.EnumMember]
        Delete,
        [System.Runtime.Serialization.EnumMember]
        Dismissed,
        [System.Runtime.Serialization.EnumMember]
        Completed,
        [System.Runtime.Serialization.EnumMember]
        Read,
    }
}

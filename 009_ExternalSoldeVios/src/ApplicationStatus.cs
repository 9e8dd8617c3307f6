/*
 * Snapshot of the update application's state returned by the service; SoldeVios fills in AppState
 * and Exception itself when a call fails.
 */
using System;
using System.Collections.Generic;

namespace ExternalSoldeVios
{
    public class ApplicationStatus
    {
        public AppState AppState { get; set; }
        public DateTime LastPollTime { get; set; }
        public DateTime NextPollTime { get; set; }
        public List<Update> Updates { get; set; }
        public string Exception { get; set; }
    }
}

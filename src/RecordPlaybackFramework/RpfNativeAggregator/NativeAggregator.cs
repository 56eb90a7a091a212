using System;
using System.Runtime.Remoting.Lifetime;
using MS.RecordPlaybackFramework.RpfNativeCollector;

namespace MS.RecordPlaybackFramework.RpfNativeAggregator
{
    /// <summary>
    /// The native aggregator: applies the host's advanced filters to the recorded steps.
    /// </summary>
    [Serializable]
    internal class NativeAggregator : MarshalByRefObject, IRpfAggregator
    {
        #region Member data

        /// <summary>
        /// The advanced filters applied to the steps; null when the host gave none.
        /// </summary>
        private AdvancedFilterCollection _advancedFilters;

        #endregion

        #region Properties

        /// <summary>
        /// Gets or sets the advanced filters applied by ApplyRules.
        /// </summary>
        internal AdvancedFilterCollection AdvancedFilters
        {
            get { return _advancedFilters; }
            set { _advancedFilters = value; }
        }

        #endregion

        #region IRpfAggregator

        /// <summary>
        /// Applies the advanced filters to the steps; without filters the steps come back unchanged.
        /// </summary>
        /// <param name="recordedSteps">The steps to filter</param>
        /// <returns>The filtered steps</returns>
        public RpfRecordedStepCollection ApplyRules(RpfRecordedStepCollection recordedSteps)
        {
            if (_advancedFilters == null)
                return recordedSteps;
            return _advancedFilters.ApplyAdvancedFilters(recordedSteps);
        }

        #endregion

        #region Lifetime

        /// <summary>
        /// The recorder and the host call the aggregator across AppDomains: it lives as long as the process.
        /// </summary>
        [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.LinkDemand, Flags = System.Security.Permissions.SecurityPermissionFlag.Infrastructure)]
        public override object InitializeLifetimeService()
        {
            // An initial lease time of zero gives this instance an infinite lifetime.
            ILease lease = (ILease)base.InitializeLifetimeService();
            if (lease.CurrentState == LeaseState.Initial)
                lease.InitialLeaseTime = TimeSpan.Zero;
            return lease;
        }

        #endregion
    }
}

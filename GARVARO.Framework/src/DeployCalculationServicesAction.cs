/*
 * Deploys the calculation package to each hosted service in HostedServices, then blocks until
 * those deployments have finished. Each deployment call returns a tracking id. The wait loop
 * matches these ids against the shared ManagementContext.Operations list, reading it under that
 * list's lock, and ends only once each matched entry is marked Completed.
 */
using System.Collections.Generic;
using System.ServiceModel;
using GARVARO.Framework;
using Microsoft.Samples.WindowsAzure.ServiceManagement;
using System.Linq;

namespace GARVARO.Framework
{
    public class DeployCalculationServicesAction : IAction
    {
        public VMSizes VmSize;
        public int NoInstances;
        public DeploymentSlots DeploymentSlot;
        public HostedServiceList HostedServices;

        public DeployCalculationServicesAction()
        {
            // Defaults to one instance; VmSize and DeploymentSlot keep their first enum values
            // (ExtraSmall, Production) unless the caller sets them.
            this.NoInstances = 1;
            this.HostedServices = new HostedServiceList();
        }

        public void Execute()
        {
            List<string> operationTrackingIds = new List<string>();
            foreach (HostedService hostedService in this.HostedServices)
            {
                // Slot and size are sent as text, so Staging becomes "staging" and ExtraLarge
                // stays "ExtraLarge".
                operationTrackingIds.Add(ScenarioManager.DeployPiCalculatorPackage(hostedService, this.DeploymentSlot.ToString().ToLower(), this.VmSize.ToString(), this.NoInstances));
            }

            //Waiting until all operations are ready
            bool operationsPending = true;
            // The loop spins with no delay until every tracked operation reports Completed.
            while (operationsPending)
            {
                operationsPending = false;
                foreach (string trackingId in operationTrackingIds)
                {
                    ManagementContext.LockOperations();
                    try
                    {
                        var operationContexts = from response in ManagementContext.Operations
                                                where response.TrackingId == trackingId && response.TrackingId != null
                                                select response;

                        // Only an id with exactly one matching entry can keep the loop going, so
                        // an id that has no entry yet is not waited on.
                        if (operationContexts.Count() == 1)
                        {
                            //wait until all operations are completed
                            if (!operationContexts.Single().Completed)
                                operationsPending = true;
                        }
                    }
                    finally
                    {
                        ManagementContext.UnLockOperations();
                    }
                }
            }
        }
    }
}

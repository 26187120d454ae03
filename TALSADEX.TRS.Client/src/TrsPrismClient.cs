/*
 * Wraps the Prism service operations for a part and serial number, and each call carries an
 * operator identifier and password. Every method creates a fresh proxy through
 * GetPrismServiceClient, opens it and calls one operation. It then converts the data-contract
 * reply to a Core Prism model with a translation extension method. Any exception, from transport,
 * the service or the conversion, aborts the channel and is rethrown; FastClient, by contrast,
 * returns null.
 */
using TALSADEX.Core.Models.Prism;
using TALSADEX.DataContracts.Translate.Prism;
using System;
using System.Collections.Generic;
using System.ServiceModel;

namespace TALSADEX.TRS.Client
{   
    public class TrsPrismClient : EptsClientBase
    {
        public TrsPrismClient(string nameOrAddress = "net.tcp://localhost:9020/TrsServer/") : base(nameOrAddress)
        {
        }

        /// <summary>
        /// Returns the service's answer for the part and serial number pair as a GenericResponse.
        /// </summary>
        public GenericResponse VerifySNPN(string partNumber, string serialNumber, string operatorId, string operatorPassword)
        {
            using (var serviceClient = GetPrismServiceClient())
            {
                try
                {
                    // A proxy just returned by GetPrismServiceClient is in the Created state, so
                    // Open runs on every call.
                    if (serviceClient.State != CommunicationState.Opened)
                    {
                        serviceClient.Open();
                    }
                    return serviceClient.VerifySNPN(partNumber, serialNumber, operatorId, operatorPassword).ToGenericResponse();
                }
                catch (Exception)
                {
                    // Abort drops the channel without a graceful close; the bare throw then
                    // rethrows the original exception with its stack trace.
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Returns the work list as OperationItem models through ToOperationItemList.
        /// </summary>
        public List<OperationItem> GetWorkList(string partNumber, string serialNumber, string operatorId, string operatorPassword)
        {
            using (var serviceClient = GetPrismServiceClient())
            {
                try
                {
                    if (serviceClient.State != CommunicationState.Opened)
                    {
                        serviceClient.Open();
                    }
                    return serviceClient.GetWorkList(partNumber, serialNumber, operatorId, operatorPassword).ToOperationItemList();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Besides the work list arguments, this lookup needs an order number to select the
        /// operation.
        /// </summary>
        public OperationDetailResponse GetOperationDetails(string partNumber, string serialNumber, string orderNumber, string operatorId, string operatorPassword)
        {
            using (var serviceClient = GetPrismServiceClient())
            {
                try
                {
                    if (serviceClient.State != CommunicationState.Opened)
                    {
                        serviceClient.Open();
                    }
                    return serviceClient.GetOperationDetails(partNumber, serialNumber, orderNumber, operatorId, operatorPassword).ToOperationDetailsResponse();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Takes the same four lookup arguments as GetWorkList; the reply becomes a
        /// StartableOperationResponse.
        /// </summary>
        public StartableOperationResponse GetStartableOperations(string partNumber, string serialNumber, string operatorId, string operatorPassword)
        {
            using (var serviceClient = GetPrismServiceClient())
            {
                try
                {
                    if (serviceClient.State != CommunicationState.Opened)
                    {
                        serviceClient.Open();
                    }
                    return serviceClient.GetStartableOperations(partNumber, serialNumber, operatorId, operatorPassword).ToStartableOperationResponse();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Identifies one operation by order and operation number and returns the service's
        /// StartOperationResponse.
        /// </summary>
        public StartOperationResponse StartOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            using (var serviceClient = GetPrismServiceClient())
            {
                try
                {
                    if (serviceClient.State != CommunicationState.Opened)
                    {
                        serviceClient.Open();
                    }
                    // The operation number is an int while order, part and serial numbers are
                    // strings; all are forwarded unchanged.
                    return serviceClient.StartOperation(partNumber, serialNumber, orderNumber, operationNumber, operatorId, operatorPassword).ToStartOperationResponse();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// The characteristics list comes first in this signature but goes fifth to the service,
        /// after the operation number.
        /// </summary>
        public GenericResponse RecordInspectionCharacteristics(
            List<Characteristic> characteristics, string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            using (var serviceClient = GetPrismServiceClient())
            {
                try
                {
                    if (serviceClient.State != CommunicationState.Opened)
                    {
                        serviceClient.Open();
                    }
                    // The list is converted with ToCharacteristicList inside the try, so a
                    // conversion error also aborts the channel before it propagates.
                    return serviceClient.RecordInspectionCharacteristic(
                        partNumber, serialNumber, orderNumber, operationNumber, characteristics.ToCharacteristicList(), operatorId, operatorPassword).ToGenericResponse();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// ConfirmOperation and IncompleteOperation take identical arguments and differ only in the
        /// service operation they call.
        /// </summary>
        public GenericResponse ConfirmOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            using (var serviceClient = GetPrismServiceClient())
            {
                try
                {
                    if (serviceClient.State != CommunicationState.Opened)
                    {
                        serviceClient.Open();
                    }
                    return serviceClient.ConfirmOperation(partNumber, serialNumber, orderNumber, operationNumber, operatorId, operatorPassword).ToGenericResponse();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Reports the operation through IncompleteOperation; the reply is translated the same way
        /// as ConfirmOperation's.
        /// </summary>
        public GenericResponse IncompleteOperation(string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            using (var serviceClient = GetPrismServiceClient())
            {
                try
                {
                    if (serviceClient.State != CommunicationState.Opened)
                    {
                        serviceClient.Open();
                    }
                    return serviceClient.IncompleteOperation(partNumber, serialNumber, orderNumber, operationNumber, operatorId, operatorPassword).ToGenericResponse();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// As with inspection characteristics, the list argument moves from first place to fifth
        /// when forwarded.
        /// </summary>
        public GenericResponse SaveAsBuilts(List<AsBuildsItem> asBuilds, string partNumber, string serialNumber, string orderNumber, int operationNumber, string operatorId, string operatorPassword)
        {
            using (var serviceClient = GetPrismServiceClient())
            {
                try
                {
                    if (serviceClient.State != CommunicationState.Opened)
                    {
                        serviceClient.Open();
                    }
                    // ToAsBuildsItemList runs inside the try, so a failing conversion aborts the
                    // channel and is rethrown like a service error.
                    return serviceClient.SaveAsBuilts(partNumber, serialNumber, orderNumber, operationNumber, asBuilds.ToAsBuildsItemList(), operatorId, operatorPassword).ToGenericResponse();
                }
                catch (Exception)
                {
                    serviceClient.Abort();
                    throw;
                }
            }
        }
    }
}

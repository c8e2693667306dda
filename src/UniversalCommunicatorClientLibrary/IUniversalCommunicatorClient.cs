/*
 * Fiscal gateway operations: shift open and close, sale, refund, cash number, status and version;
 * SaleWithException pairs the sale result with an error message.
 */
using UniversalCommunicatorClientLibrary.Models;
using System;

namespace UniversalCommunicatorClientLibrary
{
    public interface IUniversalCommunicatorClient
    {
        bool OpenZReport();
        bool CloseZReport();
        SaleResponseInfo Sale(SaleRequest request);
        Tuple<SaleResponseInfo, string> SaleWithException(SaleRequest request);
        bool Refund(RefundSaleRequest request);
        string CasheNumber();
        bool CheckStatus();
        string GetVersion();
    }
}

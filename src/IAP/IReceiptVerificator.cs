using System;

namespace IAP
{
    /// <summary>
    /// Checks a store receipt; calls onDone when it is genuine, onFail otherwise.
    /// </summary>
    public interface IReceiptVerificator
    {
        void VerifyReceipt(string receipt, string localId, Action onDone, Action<Exception> onFail);
    }
}

/*
 * An IReceiptVerificator whose VerifyReceipt ignores the receipt and the local id and calls onDone
 * at once. It never invokes onFail.
 */
using System;

namespace IAP
{
    public class ReceiptVerificatorDummy : IReceiptVerificator
    {
        public void VerifyReceipt(string receipt, string localId, Action onDone, Action<Exception> onFail)
        {
            onDone();
        }
    }
}

/*
 * An exception type in the IAP namespace that adds no members to Exception, so only its type
 * carries meaning.
 */
using System;

namespace IAP
{
    public class ReceiptFakeException : Exception { }
}

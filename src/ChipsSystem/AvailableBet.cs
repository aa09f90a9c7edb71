/*
 * Holds either a bet amount or an error message. The amount constructor leaves no error, and both
 * error constructors set the amount to zero. IsValid holds for an error with a non-positive
 * amount, or for no error with a positive amount.
 */
namespace ChipsSystem
{
    public struct AvailableBet
    {
        public class ErrorDescr
        {
            public string Message { get; private set; }

            public ErrorDescr(string _Message)
            {
                Message = _Message;
            }
        }

        /// <summary>
        /// Built from an empty message, so it has no error and a zero amount, and IsValid is
        /// therefore false.
        /// </summary>
        public static readonly AvailableBet INVALID = new AvailableBet(string.Empty);

        private readonly long m_Amount;
        private readonly ErrorDescr m_Error;

        public AvailableBet(long _Amount)
        {
            m_Amount = _Amount;
            m_Error = null;
        }

        public AvailableBet(string _Error)
        {
            m_Amount = 0;
            // A null or empty message gives no error, so the result then counts as an error-free
            // zero amount.
            m_Error = string.IsNullOrEmpty(_Error) ? null : new ErrorDescr(_Error);
        }

        public AvailableBet(ErrorDescr _Error)
        {
            m_Amount = 0;
            m_Error = _Error;
        }

        public long Amount
        {
            get { return m_Amount; }
        }

        public ErrorDescr Error
        {
            get { return m_Error; }
        }

        public bool HasError
        {
            get { return Error != null; }
        }

        public bool IsValid
        {
            get { return HasError && Amount <= 0 || !HasError && Amount > 0; }
        }
    }
}

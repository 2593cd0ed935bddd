// Part of the replacement of the platform, written from its callers.
using System;

namespace Welririx.Core
{
    /// <summary>
    /// How bad a result is; everything from Error on counts as a failure.
    /// </summary>
    public enum ResultSeverity
    {
        None = 0,
        Info = 1,
        Warning = 2,
        MinorError = 3,
        Error = 4,
        ERROR = Error,
        Failure = 5,
        Exception = 6,
        Critical = 7,
        Terminating = 8
    }

    /// <summary>The severity a result code is declared with by its id.</summary>
    public enum Severity
    {
        Error = ResultSeverity.Error
    }

    /// <summary>
    /// The outcome of an operation: a code, a severity and a message. Results add up with +,
    /// and the worse of the two wins.
    /// </summary>
    public class Result
    {
        public const long SuccessCode = 0;
        public const long NoDataFoundCode = 100;

        public Result(long code, ResultSeverity severity, string description)
            : this(null, code, severity, description, null)
        {
        }

        public Result(long code, ResultSeverity severity, string description, Exception exception)
            : this(null, code, severity, description, exception)
        {
        }

        /// <summary>A result carrying an exception; its message is the description.</summary>
        public Result(long code, ResultSeverity severity, Exception exception)
            : this(null, code, severity, exception == null ? "" : exception.Message, exception)
        {
        }

        public Result(object sender, long code, ResultSeverity severity, string description)
            : this(sender, code, severity, description, null)
        {
        }

        public Result(object sender, long code, ResultSeverity severity, string description, Exception exception)
        {
            Sender = sender;
            Code = code;
            Severity = severity;
            Description = description;
            Exception = exception;
        }

        /// <summary>A result code declared by its id ("CDR:Class.Name"), message and number.</summary>
        public Result(string id, string description, Severity severity, long code)
            : this(id, code, (ResultSeverity)severity, description, null)
        {
        }

        /// <summary>The code of a declared result.</summary>
        public static implicit operator long(Result result)
        {
            return result.Code;
        }

        /// <summary>Throws a ResultException with the message when the result has failed.</summary>
        public void Assert(string message)
        {
            if (HasFailed)
                throw new ResultException(new Result(Code, Severity, message + ": " + Description, Exception));
        }

        public static Result Success
        {
            get { return new Result(SuccessCode, ResultSeverity.None, ""); }
        }

        public static Result NoDataFound
        {
            get { return new Result(NoDataFoundCode, ResultSeverity.Info, "No data found"); }
        }

        public static Result Fail(string description)
        {
            return new Result(-1L, ResultSeverity.Error, description);
        }

        public object Sender { get; private set; }
        public long Code { get; private set; }
        public ResultSeverity Severity { get; private set; }
        public string Description { get; private set; }

        public string Message
        {
            get { return Description; }
        }
        public Exception Exception { get; private set; }

        public bool IsSuccess
        {
            get { return Severity < ResultSeverity.Error; }
        }

        public bool HasFailed
        {
            get { return !IsSuccess; }
        }

        public bool IsNoDataFound
        {
            get { return Code == NoDataFoundCode; }
        }

        /// <summary>
        /// Replaces the description by the localized string of the family's resources, when found.
        /// </summary>
        public Result LocalizeDescription(string family, string resId)
        {
            string text = ServerApplication.Strings.LoadLocalString(resId);
            if (!string.IsNullOrEmpty(text) && text != resId)
                Description = text;
            return this;
        }

        public static Result operator +(Result left, Result right)
        {
            if (left == null) return right;
            if (right == null) return left;
            return right.Severity > left.Severity ? right : left;
        }

        public override string ToString()
        {
            return Description;
        }
    }

    /// <summary>
    /// An exception carrying a failed Result (thrown where a property cannot return one).
    /// </summary>
    public class ResultException : Exception
    {
        public ResultException(Result result)
            : base(result == null ? "" : result.Description, result == null ? null : result.Exception)
        {
            Result = result;
        }

        public Result Result { get; private set; }
    }
}

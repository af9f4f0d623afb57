// Stand-in for the host SDK's step errors: each has a message and a code the runner prints.
using System;

namespace AutoMate.Plugins
{
    public class AutoMateException : Exception
    {
        public AutoMateException() : this("The step failed.") { }
        public AutoMateException(string message) : base(message) { }
        public virtual string Code { get { return GetType().Name.Replace("Exception", string.Empty); } }
    }

    public class ActionNotSupportedException : AutoMateException
    {
        public ActionNotSupportedException() : base("The step is not supported.") { }
    }

    public class MissingRequiredParameterException : AutoMateException
    {
        public MissingRequiredParameterException() : this(string.Empty) { }
        public MissingRequiredParameterException(string parameterName)
            : base(string.Format("Missing required parameter {0}.", parameterName))
        {
            ParameterName = parameterName;
        }
        public string ParameterName { get; private set; }
    }

    public class VariableNotFoundException : AutoMateException
    {
        public VariableNotFoundException() : base("Variable not found.") { }
    }

    public class VariableUpdateException : AutoMateException
    {
        public VariableUpdateException() : base("Variable could not be updated.") { }
    }

    public class SessionInUseException : AutoMateException
    {
        public SessionInUseException() : this(string.Empty) { }
        public SessionInUseException(string session) : base(string.Format("Session {0} is already in use.", session)) { }
    }

    public class SessionNotFoundException : AutoMateException
    {
        public SessionNotFoundException() : this(string.Empty) { }
        public SessionNotFoundException(string session) : base(string.Format("Session {0} was not found.", session)) { }
    }

    public class DatasetPopulationException : AutoMateException
    {
        public DatasetPopulationException() : base("The dataset could not be populated.") { }
    }

    public class SyntaxException : AutoMateException
    {
        public SyntaxException() : this("The step line is not valid.") { }
        public SyntaxException(string message) : base(message) { }
    }

    /// <summary>An error a step raises under one of its action's own codes.</summary>
    public class ActivityException : AutoMateException
    {
        public ActivityException(Enum errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
        public Enum ErrorCode { get; private set; }
        public override string Code { get { return string.Format("{0} ({1})", ErrorCode, Convert.ToInt32(ErrorCode)); } }
    }
}

/*
 * Defines the exception type for crontab errors, with constructors taking no message, a message,
 * or a message plus an inner exception.
 */
namespace ZalmeMex.Crontab
{
    [global::System.Serializable]
    public class CrontabException : global::System.Exception
    {
        public CrontabException() : base("Crontab error.")
        {
        }

        public CrontabException(global::System.String message) : base(message)
        {
        }

        public CrontabException(global::System.String message, global::System.Exception innerException) : base(message, innerException)
        {
        }
    }
}

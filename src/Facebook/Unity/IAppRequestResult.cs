using System.Collections.Generic;

namespace Facebook.Unity
{
    /// <summary>
    /// On top of IResult, this adds the request id and the recipient ids.
    /// </summary>
    public interface IAppRequestResult : IResult
    {
        string RequestID
        {
            get;
        }

        /// <summary>
        /// The IDs of the users the request was delivered to.
        /// </summary>
        IEnumerable<string> To
        {
            get;
        }
    }
}

/*
 * Lets an object give its fields as string request parameters.
 */
using System.Collections.Generic;

namespace MySites.Core.Api
{
    public interface IApiObject
    {
        Dictionary<string, string> GetParamsToSend();
    }
}

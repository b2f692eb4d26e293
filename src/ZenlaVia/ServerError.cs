/*
 * Defines numeric response codes, an error record built from an eErrorCode, and serializable lists
 * describing asset bundles.
 */
using System;

namespace ZenlaVia
{
    public class ResCode
    {
        /// <summary>
        /// NONE (-99) sits outside the HTTP-style codes below, so it cannot be mistaken for a real
        /// response status.
        /// </summary>
        public const int NONE = -99;

        public const int SUCCESS = 200;

        public const int SUCCESS2 = 201;

        public const int INVALID_REQUEST_FORMAT = 400;

        public const int INVALID_TOKEN = 401;

        public const int NO_AUTHORITY = 403;

        public const int NO_FILE = 404;

        public const int AWS_EXCEPTION = 500;

        public const int API_EXCEPTION = 503;
    }

    [Serializable]
    public class SvError
    {
        public int status;
        public eErrorCode code;
        public string message;

        /// <summary>
        /// code always takes errtype. Status becomes SUCCESS (200) only for eErrorCode.NONE; every
        /// other code gets ResCode.NONE (-99).
        /// </summary>
        public SvError(eErrorCode errtype)
        {
            if(errtype == eErrorCode.NONE)
            {
                status = ResCode.SUCCESS;
                code = errtype;
            }
            else
            {
                status = ResCode.NONE;
                code = errtype;
            }
        }
    }

    [Serializable]
    public class ABInfo
    {
        public int Type;
        public string Name;
        public string HashVersion;
        public long Size;
    }

    [Serializable]
    public class ABInfoList
    {
		public int AssetVersion;
		public ABInfo[] items;
	}
}

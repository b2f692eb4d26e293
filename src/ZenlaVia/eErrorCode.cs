namespace ZenlaVia
{
    /// <summary>
    /// Error codes of a server request (SvError.code): NONE is success, the others say why a request failed.
    /// </summary>
    public enum eErrorCode
    {
        NONE = 0,
        NULL_OR_EMPTY,  // empty body or missing result
        NETWORK,        // no connection, request could not be sent
        TIMEOUT,
        HTTP_ERROR,     // answer with an error status
        PARSE_ERROR,    // body could not be decoded into the expected type
    }
}

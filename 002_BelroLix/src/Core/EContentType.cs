using System;

namespace BelroLix.Core {

    // Enum defining the various request content-types supported
    public enum EContentType
    {
        JSON,
        URL_ENCODED,
        TEXT
    }

}

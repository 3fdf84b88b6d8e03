/*
 * Turns numeric error codes from the OGR bindings into exceptions with readable messages. A static
 * table maps known codes to their constant names. Describe falls back to a generic text for other
 * codes, Check throws when a code is not OGRERR_NONE, and the constructor refuses OGRERR_NONE
 * itself.
 */
using System;
using System.Collections.Generic;
using OSGeo.OGR;

namespace SMART.GeometryExtractor.Helpers {
    public class OgrException : Exception {
        /// <summary>
        /// Filled once by the static constructor and only read afterwards.
        /// </summary>
        private static readonly Dictionary<Int32, String> ErrorDescriptions;

        static OgrException() {
                ErrorDescriptions = new Dictionary<int, string>();
                ErrorDescriptions[Ogr.OGRERR_UNSUPPORTED_SRS] = "OGRERR_UNSUPPORTED_SRS";
                ErrorDescriptions[Ogr.OGRERR_CORRUPT_DATA] = "OGRERR_CORRUPT_DATA";
                ErrorDescriptions[Ogr.OGRERR_UNSUPPORTED_OPERATION] = "OGRERR_UNSUPPORTED_OPERATION";
                ErrorDescriptions[Ogr.OGRERR_UNSUPPORTED_GEOMETRY_TYPE] = "OGRERR_UNSUPPORTED_GEOMETRY_TYPE";
                ErrorDescriptions[Ogr.OGRERR_NOT_ENOUGH_MEMORY] = "OGRERR_NOT_ENOUGH_MEMORY";
                ErrorDescriptions[Ogr.OGRERR_NOT_ENOUGH_DATA] = "OGRERR_NOT_ENOUGH_DATA";
                ErrorDescriptions[Ogr.OGRERR_NONE] = "OGRERR_NONE";
        }

        /// <summary>
        /// A code missing from the table, say 99, gives "Unknown OGR error code: 99" instead of
        /// failing the lookup.
        /// </summary>
        public static String Describe(int errorCode) {
            String message;
            Boolean success = ErrorDescriptions.TryGetValue(errorCode, out message);

            if (!success)
                message = "Unknown OGR error code: " + errorCode;

            return message;
        }

        /// <summary>
        /// Call with the return value of an OGR function; OGRERR_NONE passes silently and any other
        /// value throws.
        /// </summary>
        public static void Check(Int32 errorCode) {
            if (Ogr.OGRERR_NONE != errorCode)
                throw new OgrException(errorCode);
        }

        public Int32 Code 
        {
            get;
            private set;
        }

        public String Description
        {
            get;
            private set;
        }

        /// <summary>
        /// Describe runs before the body, for the base Message, and again for Description, so both
        /// hold the same text.
        /// </summary>
        public OgrException(Int32 errorCode) : base(Describe(errorCode)) {
            // An exception for the success code is refused with ArgumentException, thrown from
            // inside this constructor.
            if (Ogr.OGRERR_NONE == errorCode) {
                throw new ArgumentException(string.Format("{0} cannot be {1} ({2})",
                                            "errorCode",
                                            "OGRERR_NONE",
                                            Ogr.OGRERR_NONE));
            }

            Code = errorCode;
            Description = Describe(errorCode);
        }
    }
}

/* Stand-in for the licence server's client library FlexDll.dll (a native C library that the plug-in
   calls through DllImport). There is no licence server here: CheckOut always refuses, with a
   non-zero code and the refusal text in the caller's buffer. Built to libFlexDll.so. */
#include <stdio.h>

int Initialize(void) { return 0; }

int CheckOut(const char *featureName, char *outMsg)
{
    snprintf(outMsg, 200, "Cannot find license for feature %s: no license server is available (-1,359).",
             featureName ? featureName : "");
    return -1;
}

int CheckIn(const char *featureName) { (void)featureName; return 0; }

int CleanUp(void) { return 0; }

/*
 * Stand-in for the vendor's native fingerprint matcher, Match.dll, which can't be had here.
 * Built by WebSite.csproj into libMatch.so, which Mono loads for DllImport("Match.dll").
 * The plain stand-in: a scanned template matches the registered one when the two are the same text.
 */
#include <string.h>

static int threshold = 0;
static int one_to_one_threshold = 0;

void SetThreshold(int AThreshold, int AOneToOneThreshold)
{
    threshold = AThreshold;
    one_to_one_threshold = AOneToOneThreshold;
}

int process(const char *verFinger, const char *regFinger)
{
    if (verFinger == NULL || regFinger == NULL || *verFinger == '\0')
        return 0;
    return strcmp(verFinger, regFinger) == 0 ? (one_to_one_threshold > 0 ? one_to_one_threshold : 1) : 0;
}

/*
 * Stand-in for the Windows system library wininet.dll, which is missing on Linux: only
 * InternetGetConnectedState, which 004, 005 and 013 call before every request. Mono loads it as
 * libwininet.so from the directory of the calling assembly (built there by the test project).
 * Answers whether a network interface other than loopback is up and running.
 */
#include <ifaddrs.h>
#include <net/if.h>
int InternetGetConnectedState(int description, int reserved)
{
    struct ifaddrs *list, *i;
    int up = 0;
    if (getifaddrs(&list) != 0) return 0;
    for (i = list; i; i = i->ifa_next)
        if ((i->ifa_flags & IFF_UP) && (i->ifa_flags & IFF_RUNNING) && !(i->ifa_flags & IFF_LOOPBACK)) up = 1;
    freeifaddrs(list);
    return up;
}

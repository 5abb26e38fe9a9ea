/* Stand-in for Windows' User32.dll under Mono: the program calls only
 * RegisterDeviceNotification, to hear of serial devices being removed. Nothing announces
 * devices here, so the registration is accepted and no notification ever comes. */
#include <stdint.h>

void *RegisterDeviceNotification(void *recipient, void *notificationFilter, int32_t flags)
{
    (void)notificationFilter;
    (void)flags;
    /* a non-null handle means the registration succeeded */
    return recipient ? recipient : (void *)1;
}

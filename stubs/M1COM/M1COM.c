/*
 * Stand-in for the Bachmann M1COM controller library (M1COM.dll), the native library of an M1
 * controller, a device that cannot be had here. It exports the four calls that
 * BachmannControllerHandler imports, cdecl, each returning a Win32 BOOL.
 *
 * The stand-in controller has no QSOAP service: LoginQsoap and LogoutQsoap always fail. Login
 * succeeds when address, user and password are all non-empty and keeps a session for that
 * address; Logout succeeds only for an address that holds a session, and ends it.
 */
#include <stdlib.h>
#include <string.h>

#define MAX_SESSIONS 64

static char *sessions[MAX_SESSIONS];

static int is_empty(const char *text)
{
    return text == NULL || text[0] == '\0';
}

static int find_session(const char *ip_address)
{
    for (int i = 0; i < MAX_SESSIONS; i++)
        if (sessions[i] != NULL && strcmp(sessions[i], ip_address) == 0)
            return i;
    return -1;
}

int LoginQsoap(const char *ip_address, const char *user, const char *password, unsigned char *authentication, unsigned int timeout)
{
    return 0;
}

int LogoutQsoap(const char *ip_address, unsigned char *authentication, unsigned int timeout)
{
    return 0;
}

int Login(const char *ip_address, const char *user, const char *password, unsigned char *authentication, unsigned int timeout)
{
    if (is_empty(ip_address) || is_empty(user) || is_empty(password))
        return 0;
    if (find_session(ip_address) >= 0)
        return 1;
    for (int i = 0; i < MAX_SESSIONS; i++)
    {
        if (sessions[i] == NULL)
        {
            sessions[i] = strdup(ip_address);
            return sessions[i] != NULL;
        }
    }
    return 0;
}

int Logout(const char *ip_address, unsigned char *authentication, unsigned int timeout)
{
    int session = is_empty(ip_address) ? -1 : find_session(ip_address);
    if (session < 0)
        return 0;
    free(sessions[session]);
    sessions[session] = NULL;
    return 1;
}

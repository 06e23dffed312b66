/*
 * Reports whether Unity's Social API has signed in the local user.
 */
using UnityEngine;

public static class SocialFacade
{
    public static bool IsAuthenticated()
    {
        return Social.localUser.authenticated;
    }
}

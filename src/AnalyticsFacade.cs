/*
 * Forwards a named custom analytics event with its data to Unity Analytics, logging the exception
 * message instead of letting any exception escape.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public static class AnalyticsFacade
{
    public static void CustomEvent(string customEventName,
        IDictionary<string, object> eventData)
    {
        try
        {
            Analytics.CustomEvent(customEventName, eventData);
        }
        catch (System.Exception exception)
        {
            Debug.Log(exception.Message);
        }
    }
}

using System;
using System.Xml.Serialization;

/*
 * These are the object on the client side (PrintSchedulerServiceManager) that can be changed to modify the print engine settings.
 * 
 */
namespace Seagull.Services.PrintScheduler
{
    /// <summary>
    /// Members take implicit values 0 to 4 in declaration order. Reordering them changes their
    /// numeric values.
    /// </summary>
    [Serializable]
    public enum RestartEngineMethod
    {
        [XmlEnum]
        EveryCommand,
        [XmlEnum]
        EveryHour,
        [XmlEnum]
        EveryMinute,
        [XmlEnum]
        EveryWeek,
        [XmlEnum]
        OnlyOnFailure
    }
}

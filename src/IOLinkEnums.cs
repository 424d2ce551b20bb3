/*
 * Declares four enumerations for IO-Link communication: instance, message type, mode and data
 * direction. Three begin with notset as their zero value; the direction enum holds only input and
 * output.
 */
using CWGenericBase;
using CWBaseDefinitions;

namespace CWIoLinkCommunication
{
    public enum enumIoLinkInstance
    {
        notset,
        unknown,
        physicalLayer,
        dataLinkLayer,
        applicationLayer,
        application
    }

    public enum enumIoLinkType
    {
        notset,
        error,
        warning,
        message
    }

    public enum enumIoLinkMode
    {
        notset,
        singleshot,
        appears,
        disappears
    }

    public enum enumIOLinkDirection
    {
        input,
        output
    }

}

/*
 * Gives the current time through an interface, so any clock source can supply it.
 */
using System;

namespace Dalmefen.Shared.Net.DateTimeHelpers
{
    public interface IDateTimeProvider
    {
        DateTime Now { get; }
    }
}

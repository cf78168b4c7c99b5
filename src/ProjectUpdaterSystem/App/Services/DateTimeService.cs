/*
 * Supplies the local current time, DateTime.Now, through IDateTimeService.
 */
using App.Interfaces;
using System;

namespace App.Services
{
    public class DateTimeService : IDateTimeService
    {
        public DateTime Now => DateTime.Now;
    }
}

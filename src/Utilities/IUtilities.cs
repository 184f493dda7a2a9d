/*
 * Declares shared helpers: a directory path for a database name, local and UTC current time, text
 * clearing, email and regex validation, and text for a status code.
 */
using PELRAFEN.Models;
using System;
using System.Text.RegularExpressions;

namespace PELRAFEN.Utilities
{
    public interface IUtilities
    {
        string GetDir(string nameDB);
        DateTime CurrentDate();
        DateTime CurrentDateUtc();
        string ClearText(string texto);
        bool ValidEmail(string email);
        bool ValidRegExp(string cadena, Regex regexp);
        string StatusCode(int code);
    }
}

// Stand-in of the Welririx framework core (Result, defaults, conversions, server application, user).
// The maker's framework cannot be had: this is a plain replacement written from the applet's calls.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Text.RegularExpressions;
using Welririx.Core.Data;

namespace Welririx.Core
{
    public enum ResultSeverity { Success, Information, Warning, Error }

    /// <summary>
    /// Outcome of an operation; results are accumulated with +.
    /// </summary>
    public class Result
    {
        private readonly List<string> m_lstMessages = new List<string>();

        public Result(object p_objSource, long p_lCode, ResultSeverity p_enmSeverity, string p_strMessage)
            : this(p_lCode, p_enmSeverity, (p_objSource == null ? "" : p_objSource.GetType().Name + ": ") + p_strMessage) { }

        public Result(long p_lCode, ResultSeverity p_enmSeverity, string p_strMessage)
        {
            IsSuccess = p_enmSeverity != ResultSeverity.Error;
            if (!string.IsNullOrEmpty(p_strMessage)) m_lstMessages.Add(p_strMessage);
        }

        private Result() { IsSuccess = true; }

        public static Result Success { get { return new Result(); } }

        /// <summary>A load that found no row: a success with IsNoDataFound.</summary>
        public static Result NoDataFound { get { return new Result { IsNoDataFound = true }; } }

        public bool IsSuccess { get; private set; }
        public bool IsNoDataFound { get; private set; }
        public IList<string> Messages { get { return m_lstMessages; } }

        public static Result operator +(Result p_objLeft, Result p_objRight)
        {
            Result objResult = new Result();
            foreach (Result objPart in new[] { p_objLeft, p_objRight }.Where(r => r != null))
            {
                objResult.IsSuccess &= objPart.IsSuccess;
                objResult.IsNoDataFound |= objPart.IsNoDataFound;
                objResult.m_lstMessages.AddRange(objPart.m_lstMessages);
            }
            return objResult;
        }

        public override string ToString() { return string.Join(Environment.NewLine, m_lstMessages); }
    }

    public static class NullDefault
    {
        public const string StringDefault = "";
        public const int IntDefault = 0;
        public const short ShortDefault = 0;
        public const double DoubleDefault = 0.0;
    }

    public static class Converter
    {
        public static string CastToString(object p_objValue)
        {
            if (p_objValue == null || p_objValue is DBNull) return NullDefault.StringDefault;
            if (p_objValue is IFormattable) return ((IFormattable)p_objValue).ToString(null, CultureInfo.InvariantCulture);
            return p_objValue.ToString();
        }

        public static int CastToInt(object p_objValue)
        {
            if (p_objValue is Enum) return Convert.ToInt32(p_objValue);
            double dValue = CastToDouble(p_objValue);
            return dValue > int.MaxValue || dValue < int.MinValue ? NullDefault.IntDefault : (int)dValue;
        }

        public static double CastToDouble(object p_objValue)
        {
            if (p_objValue is bool) return (bool)p_objValue ? 1 : 0;
            double dValue;
            return double.TryParse(CastToString(p_objValue).Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out dValue) ? dValue : NullDefault.DoubleDefault;
        }

        public static bool StringToBoolean(string p_strValue)
        {
            string strValue = (p_strValue ?? "").Trim().ToUpperInvariant();
            return strValue == "TRUE" || strValue == "Y" || strValue == "YES" || strValue == "1";
        }

        /// <summary>Converts a value read from a form or the database to a property type.</summary>
        public static object ChangeType(object p_objValue, Type p_typTarget)
        {
            if (p_typTarget == typeof(string)) return CastToString(p_objValue);
            if (p_typTarget == typeof(int)) return CastToInt(p_objValue);
            if (p_typTarget == typeof(double)) return CastToDouble(p_objValue);
            if (p_typTarget == typeof(bool)) return p_objValue is bool ? p_objValue : StringToBoolean(CastToString(p_objValue));
            if (p_typTarget.IsEnum)
            {
                string strValue = CastToString(p_objValue);
                int iValue;
                if (int.TryParse(strValue, out iValue)) return Enum.ToObject(p_typTarget, iValue);
                return strValue.Length == 0 ? Activator.CreateInstance(p_typTarget) : Enum.Parse(p_typTarget, strValue, true);
            }
            return Convert.ChangeType(p_objValue, p_typTarget, CultureInfo.InvariantCulture);
        }

        /// <summary>The text of an HTML fragment without its markup.</summary>
        public static string StripMarkup(string p_strHtml)
        {
            return Regex.Replace(p_strHtml ?? "", "<[^>]*>", "");
        }
    }

    /// <summary>
    /// The signed-in user. A sign-in stand-in: the one user's rights and database come from the site's settings.
    /// </summary>
    public class User
    {
        public bool HasAccess(int p_iRight)
        {
            return (ConfigurationManager.AppSettings["UserRights"] ?? "").Split(',').Select(s => s.Trim()).Contains(Converter.CastToString(p_iRight));
        }

        public DataProvider GetProvider()
        {
            ConnectionStringSettings objSetting = ConfigurationManager.ConnectionStrings["Welririx"];
            string strConnection = Environment.GetEnvironmentVariable("WELRIRIX_CONNECTION") ?? (objSetting == null ? null : objSetting.ConnectionString);
            return new DataProvider(strConnection);
        }
    }

    public class ServerApplication
    {
        /// <summary>
        /// Message texts of an applet, read from the resource shipped beside it.
        /// </summary>
        public static class Strings
        {
            public static Result LoadLocalString(ref string p_strText, object p_objApplet, string p_strID)
            {
                string strText = LoadLocalString(p_strID, p_objApplet);
                if (strText == null) return new Result(p_objApplet, 3, ResultSeverity.Error, "Message text not found: " + p_strID);
                p_strText = strText;
                return Result.Success;
            }

            public static string LoadLocalString(string p_strID, object p_objApplet)
            {
                Type typApplet = p_objApplet.GetType();
                return new ResourceManager(typApplet.FullName, typApplet.Assembly).GetString(p_strID, CultureInfo.InvariantCulture);
            }
        }

        /// <summary>Creates the component registered for interface T: its one implementing class.</summary>
        public static T NewComponent<T>() where T : class
        {
            Type typComponent = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => SafeTypes(a))
                .FirstOrDefault(t => typeof(T).IsAssignableFrom(t) && t.IsClass && !t.IsAbstract);
            return typComponent == null ? null : (T)Activator.CreateInstance(typComponent);
        }

        /// <summary>Creates the class a moniker names, e.g. "Welririx.Billing.AddressTemplate"; null for an unknown moniker.</summary>
        public static object NewComponent(string p_strMoniker)
        {
            Type typComponent = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(p_strMoniker)).FirstOrDefault(t => t != null);
            return typComponent == null || typComponent.IsAbstract ? null : Activator.CreateInstance(typComponent);
        }

        private static IEnumerable<Type> SafeTypes(System.Reflection.Assembly p_objAssembly)
        {
            try { return p_objAssembly.GetTypes(); } catch (System.Reflection.ReflectionTypeLoadException e) { return e.Types.Where(t => t != null); }
        }
    }
}

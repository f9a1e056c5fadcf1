using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
namespace MiveDor.Business
{
    /// <summary>Represents a measure of heat.</summary>
    public class Temperature : IFormattable
    {
        /// <summary>Temperature value, in degree Celsius.</summary>
        private decimal temp;

        /// <summary>Initializes a new instance of the Temperature class.</summary>
        /// <param name="temperature">Temperature measured in Celsius.</param>
        /// <exception cref="ArgumentOutOfRangeException">Temperature is below absolute zero.</exception>
        public Temperature(decimal temperature)
        {
            if (temperature < -273.15m)
            {
                throw new ArgumentOutOfRangeException(
                    string.Format("{0} is less than absolute zero.", temperature));
            }

            this.temp = temperature;
        }

        /// <summary>Gets the absolute value in degree Celsius.</summary>
        public decimal Celsius
        {
            get
            {
                return this.temp;
            }
        }

        /// <summary>Gets the absolute value in degree Fahrenheit.</summary>
        public decimal Fahrenheit
        {
            get
            {
                return (this.temp * 9 / 5) + 32;
            }
        }

        /// <summary>Gets the absolute value in degree Kelvin.</summary>
        public decimal Kelvin
        {
            get
            {
                return this.temp + 273.15m;
            }
        }

        /// <summary>Returns a string that represents the current object.</summary>
        /// <returns>Temperature in degree Celsius.</returns>
        public override string ToString()
        {
            return this.ToString("G", CultureInfo.CurrentCulture);
        }

        /// <summary>Converts the value of the current Temperature object to its
        /// equivalent string representation using the specified culture-specific
        /// format information.</summary>
        /// <param name="format">A numeric format string.</param>
        /// <returns>A string representation of the value of the current
        /// Temperature object as specified by provider.</returns>
        /// <exception cref="FormatException">The parameter format is invalid.</exception>
        public string ToString(string format)
        {
            return this.ToString(format, CultureInfo.CurrentCulture);
        }

        /// <summary>Converts the value of the current Temperature object to its
        /// equivalent string representation using the specified culture-specific
        /// format information.</summary>
        /// <param name="format">A numeric format string.</param>
        /// <param name="provider">An object that supplies culture-specific formatting
        /// information.</param>
        /// <returns>A string representation of the value of the current
        /// Temperature object as specified by provider.</returns>
        /// <exception cref="FormatException">The parameter format is invalid.</exception>
        public string ToString(string format, IFormatProvider provider)
        {
            if (string.IsNullOrEmpty(format))
            {
                format = "G";
            }

            if (provider == null)
            {
                provider = CultureInfo.CurrentCulture;
            }

            switch (format.ToUpperInvariant())
            {
                case "G":
                case "C":
                    return this.temp.ToString("F2", provider) + " °C";
                case "F":
                    return this.Fahrenheit.ToString("F2", provider) + " °F";
                case "K":
                    return this.Kelvin.ToString("F2", provider) + " K";
                default:
                    throw new FormatException(
                        string.Format("The {0} format string is not supported.", format));
            }
        }
    }
}

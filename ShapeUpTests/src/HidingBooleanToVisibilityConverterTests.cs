/*
 * NUnit tests for a WPF boolean-to-Visibility converter. Convert maps true to Visible, and false
 * or null to Hidden. ConvertBack maps Visible to true, and Hidden, Collapsed or null to false.
 * Each direction must throw ArgumentException when given a value of another type. Every call
 * passes null for target type, parameter and culture, so the converter must tolerate those.
 */
using System.Windows;
using NUnit.Framework;
using SMART.GeometryExtractor.Converters;

namespace ShapeUp.Tests
{
    public class HidingBooleanToVisibilityConverterTests
    {
        /// <summary>
        /// NUnit reuses one fixture instance for all tests, so this converter must not carry state
        /// from one call to the next.
        /// </summary>
        private HidingBooleanToVisibilityConverter Converter = new HidingBooleanToVisibilityConverter();

        [Test]
        public void Test_Convert_ReturnsHiddenForNull()
        {
            var actual = Converter.Convert(null, null, null, null);

            Assert.AreEqual(Visibility.Hidden, actual);
        }

        [Test]
        [TestCase(false, Visibility.Hidden)]
        [TestCase(true, Visibility.Visible)]
        public void Test_Convert_ReturnsCorrectForBool(bool input, Visibility expected)
        {
            var actual = Converter.Convert(input, null, null, null);

            Assert.AreEqual(expected, actual);
        }

        /// <summary>
        /// A bool? is boxed as a plain bool, or as null when it has no value, so these cases reach
        /// Convert as the same objects as the plain bool and null tests.
        /// </summary>
        [Test]
        [TestCase(null, Visibility.Hidden)]
        [TestCase(false, Visibility.Hidden)]
        [TestCase(true, Visibility.Visible)]
        public void Test_Convert_ReturnsCorrectForNullableBool(bool? input, Visibility expected)
        {
            var actual = Converter.Convert(input, null, null, null);

            Assert.AreEqual(expected, actual);
        }

        /// <summary>
        /// The Visibility case checks that Convert rejects the type that ConvertBack accepts, and
        /// the string case shows strings are not parsed.
        /// </summary>
        [Test]
        [TestCase(1)]
        [TestCase("")]
        [TestCase(Visibility.Visible)]
        public void Test_Convert_ThrowsExceptionForNonBool(object input)
        {
            // If no exception is thrown, Assert.Fail throws an AssertionException, which this
            // ArgumentException handler does not catch, so the test fails.
            try
            {
                Converter.Convert(input, null, null, null);
                Assert.Fail("Exceptect exception not thrown");
            }
            catch (System.ArgumentException)
            {
            }
        }

        [Test]
        public void Test_ConvertBack_ReturnsFalseForNull()
        {
            var actual = Converter.ConvertBack(null, null, null, null);

            Assert.AreEqual(false, actual);
        }

        [Test]
        [TestCase(Visibility.Collapsed, false)]
        [TestCase(Visibility.Hidden, false)]
        [TestCase(Visibility.Visible, true)]
        public void Test_ConvertBack_ReturnsCorrectForVisibility(Visibility input, bool expected)
        {
            var actual = Converter.ConvertBack(input, null, null, null);

            Assert.AreEqual(expected, actual);
        }

        [Test]
        [TestCase(null, false)]
        [TestCase(Visibility.Collapsed, false)]
        [TestCase(Visibility.Hidden, false)]
        [TestCase(Visibility.Visible, true)]
        public void Test_ConvertBack_ReturnsCorrectForNullableVisibility(Visibility? input, bool expected)
        {
            var actual = Converter.ConvertBack(input, null, null, null);

            Assert.AreEqual(expected, actual);
        }

        /// <summary>
        /// Passing true checks that ConvertBack rejects the bool type that Convert accepts.
        /// </summary>
        [Test]
        [TestCase(1)]
        [TestCase("")]
        [TestCase(true)]
        public void Test_ConvertBack_ThrowsExceptionForNonBool(object input)
        {
            try
            {
                Converter.ConvertBack(input, null, null, null);
                Assert.Fail("Exceptect exception not thrown");
            }
            catch (System.ArgumentException)
            {
            }
        }
    }
}

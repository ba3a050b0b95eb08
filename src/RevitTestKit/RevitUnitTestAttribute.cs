using System;

namespace RalveZo.RevitTestKit
{
    /// <summary>
    /// Marks a method, public or private, that RevitUnitTestExecutor offers and runs as a test.
    /// Every test passes two empty texts and nothing reads them.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class RevitUnitTestAttribute : Attribute
    {
        public RevitUnitTestAttribute(string text1, string text2)
        {
        }
    }
}

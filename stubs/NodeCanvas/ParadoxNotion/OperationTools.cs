// Stand-in for ParadoxNotion.OperationTools (NodeCanvas library, the game's version): applies an
// OperationMethod to two numbers and gives the text that shows an operation or a comparison.
using System;

namespace ParadoxNotion
{
    public static class OperationTools
    {
        /// <summary>
        /// Set gives b, the others a (op) b. An integer division by zero gives a unchanged.
        /// </summary>
        public static int Operate(int a, int b, OperationMethod om)
        {
            switch (om)
            {
                case OperationMethod.Set:
                    return b;
                case OperationMethod.Add:
                    return a + b;
                case OperationMethod.Subtract:
                    return a - b;
                case OperationMethod.Multiply:
                    return a * b;
                case OperationMethod.Divide:
                    return b != 0 ? a / b : a;
            }
            throw new ArgumentOutOfRangeException("om");
        }

        public static float Operate(float a, float b, OperationMethod om)
        {
            switch (om)
            {
                case OperationMethod.Set:
                    return b;
                case OperationMethod.Add:
                    return a + b;
                case OperationMethod.Subtract:
                    return a - b;
                case OperationMethod.Multiply:
                    return a * b;
                case OperationMethod.Divide:
                    return a / b;
            }
            throw new ArgumentOutOfRangeException("om");
        }

        /// <summary>
        /// " = " for Set, " += " for Add and so on: the assignment form of the operation.
        /// </summary>
        public static string GetOperationEqualsString(OperationMethod om)
        {
            if (om == OperationMethod.Set)
            {
                return " = ";
            }
            return " " + GetOperationSymbol(om) + "= ";
        }

        /// <summary>
        /// " + " for Add and so on; Set reads " = ".
        /// </summary>
        public static string GetOperationString(OperationMethod om)
        {
            if (om == OperationMethod.Set)
            {
                return " = ";
            }
            return " " + GetOperationSymbol(om) + " ";
        }

        public static string GetCompareString(CompareMethod cm)
        {
            switch (cm)
            {
                case CompareMethod.EqualTo:
                    return "==";
                case CompareMethod.GreaterThan:
                    return ">";
                case CompareMethod.LessThan:
                    return "<";
                case CompareMethod.GreaterThanOrEqualTo:
                    return ">=";
                case CompareMethod.LessThanOrEqualTo:
                    return "<=";
            }
            throw new ArgumentOutOfRangeException("cm");
        }

        private static string GetOperationSymbol(OperationMethod om)
        {
            switch (om)
            {
                case OperationMethod.Add:
                    return "+";
                case OperationMethod.Subtract:
                    return "-";
                case OperationMethod.Multiply:
                    return "*";
                case OperationMethod.Divide:
                    return "/";
            }
            throw new ArgumentOutOfRangeException("om");
        }
    }
}

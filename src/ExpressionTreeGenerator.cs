/*
 * Turns filter-expression operations into browsing filter objects. And and Not take earlier
 * results as operands; an operand that is not an IBrowsingFilter becomes null inside the composed
 * filter. Equality tests become ExtendedEqualsFilter instances that carry the validator delegate
 * given at construction.
 */
using System;
using System.Collections.Generic;

using Siemens.Automation.Basics.Browsing;

namespace Siemens.Welrator.Tech.Base.DOSelector
{
    internal class ExpressionTreeGenerator : IExpressionTreeGenerator
    {
        private TelegramIdIsValid m_Validator;

        internal ExpressionTreeGenerator(TelegramIdIsValid validator)
        {
            this.m_Validator = validator;
        }

        public object AndOperation(object leftOperand, object rightOperand)
        {
            IBrowsingFilter left = leftOperand as IBrowsingFilter;
            IBrowsingFilter right = rightOperand as IBrowsingFilter;
            return new AndFilter(left, right);
        }

        public object ConstantOperation(object value)
        {
            return value;
        }

        public object ContainsOperation(string attributeName, object value, bool ignoreCase)
        {
            String text = value as String;
            // A null or non-string value becomes an empty search text instead of null.
            return new ContainsFilter(attributeName, text ?? String.Empty, ignoreCase);
        }

        public object EqualsOperation(string attributeName, object value, bool ignoreCase)
        {
            return new ExtendedEqualsFilter(attributeName, value, ignoreCase, m_Validator);
        }

        public object NotOperation(object operand)
        {
            return new NotFilter(operand as IBrowsingFilter);
        }

        internal delegate bool TelegramIdIsValid(IBrowsable browsable, IList<int> allowedIds);
    }
}

/*
 * Arbitrary-length signed integers stored as a sign flag plus a string of letters, read as base-26
 * digits with A as 0 and Z as 25. Constructors and Random pass through Normalize, which gives each
 * value one canonical spelling. Addition and subtraction work right to left with a carry or
 * borrow, and mixed-sign cases are reduced to operations on magnitudes by flipping signs on
 * copies. Comparison and equality rely on the canonical form. The settings class uses addition to
 * fold text fields into one check string.
 */
using System;

namespace Base26Calculations
{
    public class Base26
    {
        
        /// <summary>
        /// The sign is kept outside value, which holds only the magnitude digits.
        /// </summary>
        bool    sign_negative;
        String  value;
        /// <summary>
        /// Shared by all instances and created on first use by Random.
        /// </summary>
        static Random   autoRand;

        public Base26()
        {
            value = "A";
            sign_negative = false;
            this.Normalize();
        }

        /// <summary>
        /// Null becomes the letters NULL, and a leading minus with more text becomes the sign flag.
        /// Example: "-12" gives a negative sign and the magnitude BC, that is 28.
        /// </summary>
        public Base26(String newval)
        {
            if (newval == null)
            {
                value = "NULL";
                sign_negative = false;
            }
            else if (newval.Length > 1 && newval.Substring(0, 1) == "-")
            {
                value = newval.Substring(1);
                sign_negative = true;
            }
            else
            {
                value = newval;
                sign_negative = false;
            }
            this.Normalize();
        }

        /// <summary>
        /// Signed cases are rewritten as magnitude additions or subtractions on copies made through
        /// ToString, so neither operand is changed.
        /// </summary>
        public static Base26 operator + (Base26 first, Base26 second)
        {
            Base26  ret_val;
            if (first.sign_negative && second.sign_negative)
            {
                Base26  fir = new Base26(first.ToString());
                fir.changesign();
                Base26  sec = new Base26(second.ToString());
                sec.changesign();
                ret_val = fir + sec;
                ret_val.changesign();
            }
            else if (first.sign_negative && !second.sign_negative)
            {
                Base26  fir = new Base26(first.ToString());
                fir.changesign();
                ret_val = second - fir;
            }
            else if (!first.sign_negative && second.sign_negative)
            {
                Base26  sec = new Base26(second.ToString());
                sec.changesign();
                ret_val = first - sec;
            }
            else
            {
                String  new_value="";
                int     carry = 0;
                int     max_len;

                max_len = first.value.Length;
                if (second.value.Length > max_len)
                {
                    max_len = second.value.Length;
                }

                // Digits are taken from the right, and a missing digit of the shorter operand
                // counts as A. Example: BC + BBB gives C+B=D, then B+B=C, then A+B=B, so the
                // result is BCD.
                for (int i = 0; i < max_len ; i++)
                {
                    int val1=0, val2=0, newdigit;

                    if (i < first.value.Length)
                        val1 = first.value[first.value.Length - 1 - i] - 65;

                    if (i < second.value.Length)
                        val2 = second.value[second.value.Length - 1 - i] - 65;

                    newdigit = val1 + val2 + carry;
                    carry = 0;
                    if (newdigit > 25)
                    {
                        carry = 1;
                        newdigit -= 26;
                    }

                    new_value = new String((char)(65+newdigit),1) + new_value;
                }

                // A final carry adds a leading B. Example: Z + B gives 25+1=26, which is digit A
                // with carry 1, so the result is BA.
                if (carry > 0)
                {
                    new_value = new String((char)(65+carry),1) + new_value;
                }

                ret_val = new Base26(new_value);
                ret_val.Normalize();
            }
            return ret_val;
        }


        /// <summary>
        /// When both operands are negative, the code computes a - b on the magnitudes and negates
        /// it, except for a zero result, which stays positive. Negative minus positive gives -(a +
        /// b), and positive minus negative gives a + b.
        /// </summary>
        public static Base26 operator - (Base26 first, Base26 second)
        {
            Base26  ret_val;
            if (first.sign_negative && second.sign_negative)
            {
                Base26  fir = new Base26(first.ToString());
                fir.changesign();
                Base26  sec = new Base26(second.ToString());
                sec.changesign();
                ret_val = fir - sec;
                if (ret_val.value != "A")
                    ret_val.changesign();
            }
            else if (first.sign_negative && !second.sign_negative)
            {
                Base26  fir = new Base26(first.ToString());
                fir.changesign();
                ret_val = fir + second;
                ret_val.changesign();
            }
            else if (!first.sign_negative && second.sign_negative)
            {
                Base26  sec = new Base26(second.ToString());
                sec.changesign();
                ret_val = first + sec;
            }
            else
            {
                // Swapping the operands and negating means the digit loop only ever subtracts a
                // smaller or equal magnitude. Example: BA - B gives A-B=Z with a borrow, then
                // B-A-1=A, so AZ normalises to Z, that is 26-1=25.
                if (second > first)
                {
                    ret_val = second - first;
                    ret_val.changesign();
                }
                else
                {
                    String  new_value="";
                    int     borrow = 0;
                    int     max_len;

                    max_len = first.value.Length;
                    if (second.value.Length > max_len)
                    {
                        max_len = second.value.Length;
                    }

                    for (int i = 0; i < max_len ; i++)
                    {
                        int val1=0, val2=0, newdigit;

                        if (i < first.value.Length)
                            val1 = first.value[first.value.Length - 1 - i] - 65;

                        if (i < second.value.Length)
                            val2 = second.value[second.value.Length - 1 - i] - 65;

                        newdigit = val1 - val2 - borrow;
                        borrow = 0;
                        if (newdigit < 0)
                        {
                            borrow = 1;
                            newdigit += 26;
                        }

                        new_value = new String((char)(65+newdigit),1) + new_value;
                    }

                    if (borrow > 0)
                    {
                        new_value = new String((char)(65+borrow),1) + new_value;
                    }

                    ret_val = new Base26(new_value);
                    ret_val.Normalize();
                }
            }
            return ret_val;
        }


        /// <summary>
        /// Upper-cases and trims the text, maps each character to a digit letter, then strips
        /// leading A's. Example: "a1-x!" becomes A, B, A, X, A and then BAXA; an empty string ends
        /// as A.
        /// </summary>
        public void Normalize()
        {
            String  new_val = "";

            value = value.ToUpper();
            value = value.Trim();

            for (int i = 0; i < value.Length; i++)
            {
                if (value[i] == '-' && i == 0)
                {
                    new_val = new_val + value[i];
                }
                else if ( value[i] >= 'A' && value[i] <= 'Z')
                {
                    new_val = new_val + value[i];
                }
                else if ( value[i] >= '0' && value[i] <= '9')
                {
                    // Adding 17 maps the characters 0 to 9 onto A to J.
                    new_val = new_val + (char) (value[i]+65-48);
                }
                else
                {
                    new_val = new_val + 'A';
                }
            }
            value = new_val;
            // Removing leading zero digits makes equal numbers spell the same, which the length
            // comparison in operator > depends on.
            while (value.Length > 1 && value.Substring(0, 1) == "A")
            {
                value = value.Substring(1);
            }
            if (value == "")
            {
                value = "A";
            }
        }

        public static bool operator < (Base26 first, Base26 second)
        {
            return (second > first);
        }

        /// <summary>
        /// Sign decides first; two negatives compare their magnitudes in reverse. Otherwise the
        /// longer canonical string is larger, and equal lengths compare letter by letter, since
        /// letter order matches digit order.
        /// </summary>
        public static bool operator > (Base26 first, Base26 second)
        {
            if (!first.sign_negative && second.sign_negative)
                return true;

            if (first.sign_negative && !second.sign_negative)
                return false;

            if (first.sign_negative && second.sign_negative)
                return (new Base26(second.value) > new Base26(first.value));

            if (first.value.Length > second.value.Length)
                return true;

            if (first.value.Length < second.value.Length)
                return false;

            for (int i = 0; i < first.value.Length; i++)
            {
                if (first.value[i] > second.value[i])
                    return true;

                if (first.value[i] < second.value[i])
                    return false;
            }
            return (false);
        }

        /// <summary>
        /// Flips the flag unconditionally, including for zero.
        /// </summary>
        public void changesign()
        {
            sign_negative = !sign_negative;
        }

        public bool is_negative()
        {
            return (sign_negative);
        }

        /// <summary>
        /// Each digit is drawn uniformly from A to Z and the sign is cleared. Normalize then drops
        /// leading A's, so the result can have fewer than nr_of_digits digits.
        /// </summary>
        public void Random(int nr_of_digits)
        {
            if (autoRand == null)
            {
                autoRand =  new Random();
            }
            sign_negative = false;
            value = "";
            for (int i = 0; i < nr_of_digits; i++)
            {
                value = value + new String((char) (65+(int)(autoRand.NextDouble()*26)),1);
            }
            this.Normalize();
        }

        public static explicit operator String (Base26 from)
        {
            if (from.sign_negative)
            {
                return (new String('-',1) + from.value);
            }
            return (from.value);
        }

        /// <summary>
        /// The text round-trips: passing it to the string constructor gives back the same sign and
        /// magnitude.
        /// </summary>
        public override string ToString()
        {
            if (sign_negative)
            {
                return (new String('-',1) + value);
            }
            return (value);
        }

        /// <summary>
        /// Compares the canonical digits and the sign directly, so both operands must be non-null.
        /// </summary>
        public static bool operator == (Base26 first, Base26 second)
        {
            return (first.value == second.value && first.sign_negative == second.sign_negative);
        }

        public static bool operator != (Base26 first, Base26 second)
        {
            return (!(first == second));
        }

        public override bool Equals(Object other)
        {
            return ( other is Base26 && this == other as Base26);
        }

        /// <summary>
        /// Adds the character codes and negates the sum for negative values, so values that are ==
        /// also share a hash.
        /// </summary>
        public override int GetHashCode()
        {
            int result = 0;
            for (int i = 0; i < value.Length; i++)
            {
                result += value[i];
            }
            if (sign_negative)
            {
                result = -result;
            }
            return result;
        }

        /// <summary>
        /// Runs three additions, the last on random operands, and does not check or return the
        /// results.
        /// </summary>
        public void Testcode()
        {
            Base26  first = new Base26("abc");
            Base26  second = new Base26("bbb");
            Base26  result;

            result = first + second;
            first = new Base26("UCXVDBNG");
            second = new Base26("BZCYXUY");
            result = first + second;
            first.Random(8);
            second.Random(7);
            result = first + second;
        }
    }
}

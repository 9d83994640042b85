/*
 * Writes string-retrieval options, string-search options and text checkers to a Stream as a
 * sequence of primitive fields, and reads them back. Each Write method pairs with a Read method
 * that must consume the same fields in the same order. When validityCheck is true, a common check
 * code leads the record and the reader verifies it before anything else, so both sides must pass
 * the same flag. Null is written as a marker that reads back as null: an Int32 of -1 for the
 * option types and a tag byte of 0 for checkers. Tag 4 checkers hold a search option, so that case
 * calls the search-option pair.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace System
{
    public static class IOExtensionOnStringExtension
    {
        #region String Retrieve Option
        /// <summary>
        /// 将指定的<see cref="StringRetrievalOption"/>写入流
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="value"></param>
        /// <param name="validityCheck"></param>
        public static void WriteStringRetrieveOption(this Stream stream, StringRetrievalOption value, Boolean validityCheck = true)
        {
            // The check code is written before the null test, so a reader using the same flag
            // verifies it even when the value is null.
            if (validityCheck)
                stream.WriteCheckCode(IOCheckCodes.Common);
            if (value == null)
            {
                // -1 takes the StartIndex slot. ReadStringRetrieveOption reads this Int32 first
                // and returns null on -1 without reading further.
                stream.WriteInt32(-1);
                return;
            }
            // This order is the wire format: two Int32s, two Booleans, two strings, then two
            // string lists. ReadStringRetrieveOption's initializer reads them in the same order.
            stream.WriteInt32(value.StartIndex);
            stream.WriteInt32(value.MaximumReturn);
            stream.WriteBoolean(value.IncludeStartIndicator);
            stream.WriteBoolean(value.IncludeEndIndicator);
            // Nested fields pass false, so they carry no check code of their own; the record's
            // single leading code covers them.
            stream.WriteString(value.Locator, false);
            stream.WriteString(value.Boundary, false);
            stream.WriteStringList(value.StartIndicator, false);
            stream.WriteStringList(value.EndIndicator, false);
        }

        /// <summary>
        /// 从流中读取<see cref="StringRetrievalOption"/>
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="validityCheck"></param>
        /// <returns></returns>
        public static StringRetrievalOption ReadStringRetrieveOption(this Stream stream, Boolean validityCheck = true)
        {
            // This must match the writer's flag. A mismatch would read the check code's bytes as
            // field data, or field bytes as the check code.
            if (validityCheck) stream.Check(IOCheckCodes.Common);
            var ret = stream.ReadInt32();
            if (ret == -1) return null;
            // Object-initializer assignments run in source order, which keeps these reads aligned
            // with the written fields.
            return new StringRetrievalOption()
            {
                StartIndex = ret,
                MaximumReturn = stream.ReadInt32(),
                IncludeStartIndicator = stream.ReadBoolean(),
                IncludeEndIndicator = stream.ReadBoolean(),
                Locator = stream.ReadString(false),
                Boundary = stream.ReadString(false),
                StartIndicator = stream.ReadStringList(false),
                EndIndicator = stream.ReadStringList(false)
            };
        }
        #endregion

        #region String Search Option
        /// <summary>
        /// 将指定的<see cref="StringSearchOption"/>写入流
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="value"></param>
        /// <param name="validityCheck"></param>
        public static void WriteStringSearchOption(this Stream stream, StringSearchOption value, Boolean validityCheck = true)
        {
            if (validityCheck)
                stream.WriteCheckCode(IOCheckCodes.Common);
            if (value == null)
            {
                stream.WriteInt32(-1);
                return;
            }
            // StartPosition is also the null slot that ReadStringSearchOption reads first.
            stream.WriteInt32(value.StartPosition);
            stream.WriteString(value.StartIndicator, false);
            stream.WriteString(value.EndIndicator, false);
            stream.WriteStringList(value.Target, false);
            // Mode is stored in a single byte, so only enum values from 0 to 255 survive the cast
            // back in ReadStringSearchOption.
            stream.WriteByte((byte)value.Mode);
        }
        #endregion

        #region Text Validator
        /// <summary>
        /// 从流中读取<see cref="ITextChecker"/>
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="validityCheck"></param>
        /// <returns></returns>
        public static ITextChecker ReadTextValidator(this Stream stream, Boolean validityCheck = true)
        {
            if (validityCheck) stream.Check(IOCheckCodes.Common);
            // Stream.ReadByte returns -1 at the end of the stream. That value, tag 0 and any
            // unknown tag all fall to default and give null.
            switch (stream.ReadByte())
            {
                case 1:
                    // Tags 1 to 3 share one layout: a string list written with its own check code,
                    // then an Int32 start index.
                    return new _containsAnyValidator()
                    {
                        _targets = stream.ReadStringList(true),
                        _startIndex = stream.ReadInt32()
                    };
                case 2:
                    return new _containsAllValidator()
                    {
                        _targets = stream.ReadStringList(true),
                        _startIndex = stream.ReadInt32()
                    };
                case 3:
                    return new _containsAllSequentiallyValidator()
                    {
                        _targets = stream.ReadStringList(true),
                        _startIndex = stream.ReadInt32()
                    };
                case 4:
                    // Tag 4 holds a whole search-option record, with its own check code because
                    // true is passed.
                    return new _optionValidator()
                    {
                        _option = stream.ReadStringSearchOption(true)
                    };
                case 5:
                    return new _containsValidator()
                    {
                        _target = stream.ReadString(true),
                        _startIndex = stream.ReadInt32()
                    };
                default:
                    return null;
            }
        }
        /// <summary>
        /// 将指定的<see cref="ITextChecker"/>写入流
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="validator"></param>
        /// <param name="validityCheck"></param>
        public static void WriteTextValidator(this Stream stream, ITextChecker validator, Boolean validityCheck = true)
        {
            if (validityCheck)
                stream.WriteCheckCode(IOCheckCodes.Common);
            if (validator == null)
            {
                // The default branch of ReadTextValidator reads tag 0 back as null.
                stream.WriteByte(0);
                return;
            }
            // Each type is tested in turn and its tag and field order must match
            // ReadTextValidator; a checker of any other type is written as tag 0, so it reads back
            // as null and the stream stays in step.
            _containsAnyValidator any;
            // The as test yields null for any other type, so control moves on to the next type
            // check.
            if ((any = (validator as _containsAnyValidator)) != null)
            {
                stream.WriteByte(1);
                stream.WriteStringList(any._targets, true);
                stream.WriteInt32(any._startIndex);
                return;
            }
            _containsAllValidator all;
            if ((all = (validator as _containsAllValidator)) != null)
            {
                stream.WriteByte(2);
                stream.WriteStringList(all._targets, true);
                stream.WriteInt32(all._startIndex);
                return;
            }
            _containsAllSequentiallyValidator sequential;
            if ((sequential = (validator as _containsAllSequentiallyValidator)) != null)
            {
                stream.WriteByte(3);
                stream.WriteStringList(sequential._targets, true);
                stream.WriteInt32(sequential._startIndex);
                return;
            }
            _optionValidator byOption;
            if ((byOption = (validator as _optionValidator)) != null)
            {
                stream.WriteByte(4);
                stream.WriteStringSearchOption(byOption._option, true);
                return;
            }
            _containsValidator single;
            if ((single = (validator as _containsValidator)) != null)
            {
                stream.WriteByte(5);
                // Tag 5 writes its string through the full WriteString overload. ReadTextValidator
                // reads it back with ReadString(true), then reads the Int32 start index.
                stream.WriteString(single._target, (Encoding)null, ByteCompressionMethods.None, false, true);
                stream.WriteInt32(single._startIndex);
                return;
            }
            stream.WriteByte(0);
        }
        #endregion

        /// <summary>
        /// 从流中读取<see cref="StringSearchOption"/>
        /// </summary>
        /// <param name="stream"></param>
        /// <param name="validityCheck"></param>
        /// <returns></returns>
        public static StringSearchOption ReadStringSearchOption(this Stream stream, Boolean validityCheck = true)
        {
            if (validityCheck) stream.Check(IOCheckCodes.Common);
            var ret = stream.ReadInt32();
            // -1 is the null marker written by WriteStringSearchOption, so no further fields
            // follow it.
            if (ret == -1) return null;
            return new StringSearchOption()
            {
                StartPosition = ret,
                StartIndicator = stream.ReadString(false),
                EndIndicator = stream.ReadString(false),
                Target = stream.ReadStringList(false),
                Mode = (StringSearchMode)((byte)stream.ReadByte())
            };
        }
    }
}

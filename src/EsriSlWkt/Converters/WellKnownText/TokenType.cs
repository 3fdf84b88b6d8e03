/*
 * Kinds of token a text reader can report, including end-of-line and end-of-input.
 */
namespace EsriSlWkt.Converters.WellKnownText
{
    enum TokenType
    {
        Word,
        Number,
        Eol,
        Eof,
        Whitespace,
        Symbol
    }
}

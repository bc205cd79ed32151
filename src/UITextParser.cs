/*
 * Turns a small markup of words and bracketed commands into positioned draw items. TextTokenizer
 * splits the raw string into '[' and ']' tokens and whitespace-delimited word tokens.
 * TextCommandsParser turns these into a flat command list of alignment, font change, image, break
 * and one draw-text command per word. TextLayouter walks that list, packs items into rows that fit
 * a given width and gives each item an x and y for the current alignment. SetResourcesPool and
 * Init must both be called before DoLayout, since fonts and images come from the pool; malformed
 * input is only logged through Debug.Log and parsing carries on.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

//////////////////////////////////////////////////////////////////////////

public class TextCommandsParser
{
  //////////////////////////////////////////////////////////////////////////

  public enum TextCommandType
  {
    COMMAND_NOP,
    COMMAND_ALIGN_LEFT,
    COMMAND_ALIGN_RIGHT,
    COMMAND_ALIGN_CENTER,
    COMMAND_ALIGN_JUSTIFY,
    COMMAND_CHANGE_FONT,
    COMMAND_DRAW_IMAGE,
    COMMAND_DRAW_TEXT,
    COMMAND_BREAK ,
  };

  //////////////////////////////////////////////////////////////////////////

  /// <summary>
  /// Holds information about single text field command.
  /// </summary>
  public struct TextCommand
  {
    public TextCommandType type;
    /// <summary>
    /// Holds the word text, font name or image name depending on type; it is empty for alignment
    /// and break commands.
    /// </summary>
    public string argument;

    /// <summary>
    /// Initializes TextCommand
    /// </summary>
    /// <param name="_type">TextCommand type.</param>
    /// <param name="_argument">Argument for command depending on the command type.</param>
    public void Init( TextCommandType _type, string _argument )
    {
      type = _type;
      argument = _argument;
    }
  };

  //////////////////////////////////////////////////////////////////////////

  private List<TextCommand> m_commands = new List<TextCommand>();
  private TextTokenizer m_tokenizer = new TextTokenizer();
  
  /// <summary>
  /// Command keywords are compared with ==, so matching is exact and case-sensitive.
  /// </summary>
  private string ALIGN = "align";
  private string FONT = "font";
  private string IMAGE = "image";
  private string BREAK = "break";
  private string LBRACE = "lbrace";
  private string RBRACE = "rbrace";

  private string LEFT = "left";
  private string RIGHT = "right";
  private string CENTER = "center";
  private string JUSTIFY = "justify";

  //////////////////////////////////////////////////////////////////////////
  
  public TextCommandsParser()
  {
  }

  public void Parse( string text )
  {
    // Clearing first makes each Parse call replace the previous command list instead of appending
    // to it.
    m_commands.Clear();
    m_tokenizer.Init( text );
    
    while ( true )
    {
      TextTokenizer.TokenType token = m_tokenizer.ReadNextToken();
      
      // A '[' always opens a command. A stray ']' outside a command falls to the last branch,
      // where it is logged and skipped.
      if ( token == TextTokenizer.TokenType.TOKEN_LEFT_BRACE )
      {
        ParseCommand();
      }
      else if ( token == TextTokenizer.TokenType.TOKEN_STRING )
      {
        TextCommand command = new TextCommand();

        // Every word becomes its own draw-text command, so the original spacing is dropped and
        // gaps are re-created by the layouter. For example, "[align center] Hello world" yields
        // ALIGN_CENTER, DRAW_TEXT "Hello", DRAW_TEXT "world".
        command.Init( TextCommandType.COMMAND_DRAW_TEXT, m_tokenizer.StringValue() );
        m_commands.Add( command );
      }
      else if ( token == TextTokenizer.TokenType.TOKEN_END )
      {
        break;
      }
      else
      {
        // error
        Debug.Log( "ERROR: TextCommandParser:Parse" );
      }
    }
  }

  public int Begin()
  {
    // Begin and End form an index range, with End exclusive, so callers loop while the index is
    // not equal to End.
    return 0;
  }

  public TextCommandsParser.TextCommand GetCommand( int nIterator )
  {
    return m_commands[ nIterator ];
  }

  public int End()
  {
    return m_commands.Count;
  }

  /// <summary>
  /// Called right after '[' has been consumed. It reads the keyword, emits the matching command,
  /// then expects ']'. "[lbrace]" and "[rbrace]" are how literal bracket characters get into the
  /// text, since brackets otherwise always delimit commands.
  /// </summary>
  public void ParseCommand()
  {
    TextTokenizer.TokenType token = m_tokenizer.ReadNextToken();
    
    if ( token != TextTokenizer.TokenType.TOKEN_STRING )
    {
      Debug.Log( "ERROR: TextCommandParser:ParseCommand" );
    }

    string command = m_tokenizer.StringValue();
    if ( command == ALIGN )
    {
      ParseAlignCommand();
    }
    else if ( command == FONT )
    {
      ParseFontCommand();
    }
    else if ( command == IMAGE )
    {
      ParseImageCommand();
    }
    else if ( command == BREAK )
    {
      TextCommand tmp = new TextCommand();
      
      tmp.Init( TextCommandType.COMMAND_BREAK, string.Empty );
      m_commands.Add( tmp );
    }
    else if ( command == LBRACE )
    {
      TextCommand tmp = new TextCommand();
      
      tmp.Init( TextCommandType.COMMAND_DRAW_TEXT, "[" );
      m_commands.Add( tmp );
    }
    else if ( command == RBRACE )
    {
      TextCommand tmp = new TextCommand();
      
      tmp.Init( TextCommandType.COMMAND_DRAW_TEXT, "]" );
      m_commands.Add( tmp );
    }
    else 
    {
      Debug.Log( "ERROR: TextCommandParser:ParseCommand" );
    }

    // The token after the command is consumed whether or not it is the closing bracket; a mismatch
    // is only logged.
    token = m_tokenizer.ReadNextToken();
    
    if ( token != TextTokenizer.TokenType.TOKEN_RIGHT_BRACE )
    {
      Debug.Log( "ERROR: TextCommandParser:ParseCommand" );
    }
  }

  private void ParseFontCommand()
  {
    TextTokenizer.TokenType token = m_tokenizer.ReadNextToken();
    
    if ( token != TextTokenizer.TokenType.TOKEN_STRING )
    {
      Debug.Log( "ERROR: TextCommandParser:ParseFontCommand" );
    }

    TextCommand tmp = new TextCommand();
    // The font name is stored as written and only resolved during layout through the pool's
    // GetFont.
    tmp.Init( TextCommandType.COMMAND_CHANGE_FONT, m_tokenizer.StringValue() );
    
    m_commands.Add( tmp );
  }

  private void ParseAlignCommand()
  {
    TextTokenizer.TokenType token = m_tokenizer.ReadNextToken();
    
    if ( token != TextTokenizer.TokenType.TOKEN_STRING )
    {
      Debug.Log( "ERROR: TextCommandParser:ParseAlignCommand" );
    }

    string align = m_tokenizer.StringValue();
    
    // For example, "[align justify]" emits COMMAND_ALIGN_JUSTIFY with an empty argument; any other
    // word is logged and emits nothing.
    if ( align == LEFT )
    {
      TextCommand tmp = new TextCommand();
      
      tmp.Init( TextCommandType.COMMAND_ALIGN_LEFT, string.Empty );
      m_commands.Add( tmp );
    }
    else if ( align == RIGHT )
    {
      TextCommand tmp = new TextCommand();
      
      tmp.Init( TextCommandType.COMMAND_ALIGN_RIGHT, string.Empty );
      m_commands.Add( tmp );
    }
    else if ( align == CENTER )
    {
      TextCommand tmp = new TextCommand();
      
      tmp.Init( TextCommandType.COMMAND_ALIGN_CENTER, string.Empty );
      m_commands.Add( tmp );
    }
    else if ( align == JUSTIFY )
    {
      TextCommand tmp = new TextCommand();
      
      tmp.Init( TextCommandType.COMMAND_ALIGN_JUSTIFY, string.Empty );
      m_commands.Add( tmp );
    }
    else
    {
      // error
      Debug.Log( "ERROR: TextCommandParser:ParseAlignCommand" );
    }
  }

  private void ParseImageCommand()
  {
    TextTokenizer.TokenType token = m_tokenizer.ReadNextToken();
    
    if ( token != TextTokenizer.TokenType.TOKEN_STRING )
    {
      Debug.Log( "ERROR: TextCommandParser:ParseImageCommand" );
    }

    TextCommand tmp = new TextCommand();
    // The image name is resolved during layout through the pool's GetImage.
    tmp.Init( TextCommandType.COMMAND_DRAW_IMAGE, m_tokenizer.StringValue() );
    
    m_commands.Add( tmp );
  }
}


//////////////////////////////////////////////////////////////////////////

public class TextLayouter
{
  //////////////////////////////////////////////////////////////////////////
  /// <summary>
  /// Reason for a current line wrapping.
  /// </summary>
  enum LineWrapReason
  {
    SPACE_FULL,
    BREAK_COMMAND,
    ALIGN_CHANGE
  }

  /// <summary>
  /// Holds Rect size
  /// </summary>
  public struct Size
  {
    public int width;
    public int height;
  }

  /// <summary>
  /// Holds information about a single drawabla item.
  /// </summary>
  public struct Drawable
  {
    public TextCommandsParser.TextCommand command;
    public int x;
    public int y;
    /// <summary>
    /// size comes from MeasureItem when the item is placed in a row; x and y are filled in later by
    /// LayoutRow.
    /// </summary>
    public Size size;

    /// <summary>
    /// The font in effect when the item was placed, so items after a font change keep their own
    /// font.
    /// </summary>
    public GlFont font;

    /// <summary>
    /// Only set for image commands.
    /// </summary>
    public Texture image;
  }

  /// <summary>
  /// Holds information about drawabale items in a single row.
  /// </summary>
  public struct Row
  {
    public int y;
    public int height;
    /// <summary>
    /// Row is a struct, but items is a list reference, so copies of a Row passed by value still add
    /// to and edit the same list.
    /// </summary>
    public List<Drawable> items;
    
    public void Init()
    {
      // A default Row has a null items list, so Init must run before items are added.
      items = new List<Drawable>();
    }
  }

  /// <summary>
  /// Holds information about complete layout.
  /// </summary>
  public struct Layout
  {
    public List<Row> rows;
    public Size size;
    
    public void Init()
    {
      rows = new List<Row>();
    }
  }

  //////////////////////////////////////////////////////////////////////////

  private TextCommandsParser m_parser;
  private GlFont m_currentFont;
  private TextCommandsParser.TextCommandType m_alignment;
  /// <summary>
  /// Supplies the default font, named fonts and images during layout.
  /// </summary>
  private UITextDisplay m_resPool;

  //////////////////////////////////////////////////////////////////////////
  
  public TextLayouter()
  {
  }
  
  public void SetResourcesPool( UITextDisplay pool )
  {
    m_resPool = pool;
  }

  public void Init( string data )
  {
    m_parser = new TextCommandsParser();
    // Parsing happens once here; DoLayout can then be run repeatedly, for example with different
    // widths, over the same command list.
    m_parser.Parse( data );
  }

  public Layout DoLayout( int width, Layout layout )
  {
    // Layout is passed by value and Init assigns a new rows list, so the returned Layout never
    // shares rows with the one passed in.
    layout.Init();
    layout.rows.Clear();
    layout.size.width = width;
    layout.size.height = 0;
    
    // Alignment and font are reset on every call, so a layout does not depend on where a previous
    // DoLayout call left them.
    m_alignment = TextCommandsParser.TextCommandType.COMMAND_ALIGN_LEFT;
    m_currentFont = m_resPool.GetDefaultFont();

    int it = m_parser.Begin();
    while ( it != m_parser.End() )
    {
      TextCommandsParser.TextCommand command = m_parser.GetCommand( it );
      if ( command.type == TextCommandsParser.TextCommandType.COMMAND_ALIGN_LEFT ||
          command.type == TextCommandsParser.TextCommandType.COMMAND_ALIGN_RIGHT ||
          command.type == TextCommandsParser.TextCommandType.COMMAND_ALIGN_CENTER ||
          command.type == TextCommandsParser.TextCommandType.COMMAND_ALIGN_JUSTIFY )
      {
        // Alignment commands are handled here because FillRow stops in front of them; the new
        // alignment applies to the rows that follow.
        m_alignment = command.type;
        
        it++;
      }
      else if ( command.type == TextCommandsParser.TextCommandType.COMMAND_BREAK )
      {
        it++;
        // Only breaks that FillRow did not consume reach this point. In "a [break] [break] b" the
        // first break ends the row holding "a", and the second adds one empty line of the current
        // font's height.
        layout.size.height += m_currentFont.GetHeight();
      }
      else
      {
        Row row;
        row = new Row();
        row.Init();
        // FillRow returns the index of the first command it did not consume, which becomes the
        // next loop position.
        it = FillRow( it, row, width );
        // The height accumulated so far is the row's top, so rows stack downward in command order.
        LayoutRow( ref row, width, layout.size.height );

        layout.size.height += row.height;
        layout.rows.Add( row );
      }
    }

    return layout;
  }

  private Size MeasureItem( TextCommandsParser.TextCommand command )
  {
    Size size;
    size.width = 0;
    size.height = 0;

    if ( command.type == TextCommandsParser.TextCommandType.COMMAND_DRAW_TEXT )
    {
      // Text is measured with the font in effect at this point in the command list. An image
      // command leaves both width and height at zero.
      size.width = m_currentFont.GetStringWidth( command.argument );
      size.height = m_currentFont.GetHeight();
    }
    else if ( command.type == TextCommandsParser.TextCommandType.COMMAND_DRAW_IMAGE )
    {
    }
    else
    {
      // error
      Debug.Log( "ERROR: TextLayouter:MeasureItem" );
    }

    return size;
  }

  /// <summary>
  /// Packs commands starting at it until the next item would not fit, an alignment command is
  /// reached, a break is consumed or the list ends.
  /// </summary>
  private int FillRow( int it, Row row, int width )
  {
    int rowStart = it;
    
    int usedSpace = 0;
    // The gap is measured with the font current at the start of the row; later font changes within
    // the row do not alter it.
    int spaceBetweenItems = BlankCharacterWidth();

    for ( ; it != m_parser.End(); it++ )
    {
      TextCommandsParser.TextCommand command = m_parser.GetCommand( it );
      
      if ( command.type == TextCommandsParser.TextCommandType.COMMAND_DRAW_TEXT ||
          command.type == TextCommandsParser.TextCommandType.COMMAND_DRAW_IMAGE )
      {
        Size size = MeasureItem( command );
        // With width 100, items of width 40 and a gap of 5: the first item is placed (used 45),
        // the second is placed since 85 < 100 (used 90), and the third breaks since 130 >= 100. An
        // item at the row's first command is always placed, however wide, so every call makes
        // progress.
        if ( size.width + usedSpace >= width && rowStart != it )
        {
          // line is too long for this row
          // break and allow to reset the other commands
          break;
        }
        else
        {
          // place item in the row
          Drawable drawable;
          drawable = new Drawable();
          drawable.command = command;
          drawable.size = size;
          
          drawable.font = m_currentFont;
          if ( command.type == TextCommandsParser.TextCommandType.COMMAND_DRAW_IMAGE )
          {
            drawable.image = m_resPool.GetImage( command.argument );
          }
          row.items.Add( drawable );
          
          // usedSpace also counts a gap after each item, so the fit test reserves room for the
          // space in front of the next item.
          usedSpace += drawable.size.width + spaceBetweenItems; // calculates space approxiamtion, account for space.
        }
      }
      else if ( command.type == TextCommandsParser.TextCommandType.COMMAND_CHANGE_FONT )
      {
        // m_currentFont is a field, so a font change carries over into later rows and later items.
        m_currentFont = m_resPool.GetFont( command.argument );
      }
      else if ( command.type == TextCommandsParser.TextCommandType.COMMAND_ALIGN_LEFT ||
               command.type == TextCommandsParser.TextCommandType.COMMAND_ALIGN_RIGHT ||
               command.type == TextCommandsParser.TextCommandType.COMMAND_ALIGN_CENTER ||
               command.type == TextCommandsParser.TextCommandType.COMMAND_ALIGN_JUSTIFY )
      {
        // change alignment for the row
        // break and allow to reset the other commands
        break;
      }
      else if ( command.type == TextCommandsParser.TextCommandType.COMMAND_BREAK )
      {
        // go to next row
        it++;
        // The break is consumed here, so it is not seen again by DoLayout.
        break;
      }
      else
      {
        // error
        Debug.Log( "ERROR" );
      }
    }
    
    return it;
  }

  /// <summary>
  /// Sets the row height and gives every item its x and y, starting from baseY and following
  /// m_alignment.
  /// </summary>
  private void LayoutRow( ref Row row, int width, int baseY )
  {
    int rowWidth = 0; // total width
    int rowHeight = 0; // max height
    
    // calculate row width and height
    for ( int it = 0; it != row.items.Count; it++ )
    {
      if ( row.items[ it ].size.height > rowHeight )
      {
        rowHeight = row.items[ it ].size.height;
      }
      // rowWidth sums item widths only; gaps are added later as requiredWidth.
      rowWidth += row.items[ it ].size.width;
    }

    row.height = rowHeight;

    if ( rowWidth >= width )
    {
      // if the row has grown larger than the given width then it will just be cut off at the right edge when drawing.
      Drawable drawable = row.items[ 0 ];
      // For any positive width, FillRow only lets a single-item row reach this total, so placing
      // item 0 at the left edge covers the row.
      drawable.x = 0;
      drawable.y = baseY;
      row.items[ 0 ] = drawable;
    
      return;
    }

    for ( int rit  = 0; rit != row.items.Count; rit++ )
    {
      Drawable drawable = row.items[ rit ];
      // Items are centred vertically in the row; an item 14 high in a row 20 high is placed 3
      // below baseY.
      drawable.y = baseY + ( rowHeight - row.items[ rit ].size.height ) / 2;

      row.items[ rit ] = drawable;
    }

    TextCommandsParser.TextCommandType alignment = m_alignment;
    if ( alignment == TextCommandsParser.TextCommandType.COMMAND_ALIGN_JUSTIFY &&
        rowWidth < width / 2 )
    {
      alignment = TextCommandsParser.TextCommandType.COMMAND_ALIGN_LEFT;
    }

    int spaceBetweenItems = BlankCharacterWidth();
    int requiredWidth = rowWidth;
    if ( row.items.Count > 1 )
    {
      // Adds one gap between each pair of neighbouring items.
      requiredWidth +=  spaceBetweenItems * ( row.items.Count - 1 );
    }

    switch ( alignment )
    {
      case TextCommandsParser.TextCommandType.COMMAND_ALIGN_LEFT:
        SpaceItemsLineary( row, 0 ); break;

      case TextCommandsParser.TextCommandType.COMMAND_ALIGN_RIGHT:
        // With width 200, items 50 and 30 wide and a gap of 5, requiredWidth is 85, so the row
        // starts at x 115.
        SpaceItemsLineary( row, width - requiredWidth ); break;

      case TextCommandsParser.TextCommandType.COMMAND_ALIGN_CENTER:
        SpaceItemsLineary( row, ( width - requiredWidth ) / 2 ); break;

      case TextCommandsParser.TextCommandType.COMMAND_ALIGN_JUSTIFY:
      {
        float x = 0;
        // All free space goes into the gaps. With width 200 and items 50, 30 and 20, the 100 spare
        // pixels give 50 per gap, placing the items at x 0, 100 and 180.
        float space = width - rowWidth;
        float spaceToDistribute = 0;
        
        if( row.items.Count > 1 )
        {
          spaceToDistribute = space / ( row.items.Count - 1 );
        }
        
        for ( int it = 0; it != row.items.Count; it++ )
        {
          Drawable drawable = row.items[ it ];
          
          drawable.x = ( int)x;

          row.items[ it ] = drawable;

          x += ( row.items[ it ].size.width + spaceToDistribute );
        }

        if ( row.items.Count > 1 )
        {
          Drawable drawable = row.items[ row.items.Count - 1 ];
          // The last item is snapped to the right edge so that the float-to-int truncation of x
          // cannot leave it short of the edge.
          drawable.x = width - row.items[ row.items.Count - 1 ].size.width;
          row.items[ row.items.Count - 1 ] = drawable;
        }

        break;
      }
    }
  }

  /// <summary>
  /// Row arrives by value, but writes go through the shared items list, so the new x values reach
  /// the caller's row.
  /// </summary>
  private void SpaceItemsLineary( Row row, int baseX )
  {
    int spaceBetweenItems = BlankCharacterWidth();
    for ( int it = 0; it != row.items.Count; it++ )
    {
      Drawable drawable = row.items[ it ];
      drawable.x = baseX;
      baseX += drawable.size.width + spaceBetweenItems;

      row.items[ it ] = drawable;
    }
  }

  private int BlankCharacterWidth()
  {
    // This uses the font current at the time of the call, which in LayoutRow is the font left
    // after FillRow handled that row's font changes.
    return m_currentFont.GetCharWidth( ' ' );
  }
}

//////////////////////////////////////////////////////////////////////////

public class TextTokenizer
{
  //////////////////////////////////////////////////////////////////////////

  public enum TokenType
  {
    TOKEN_LEFT_BRACE,
    TOKEN_RIGHT_BRACE,
    TOKEN_STRING,
    TOKEN_END
  };

  //////////////////////////////////////////////////////////////////////////
  
  private TokenType m_currentToken;
  private string m_data;
  private string m_stringValue;
  private int m_currentPos;
  /// <summary>
  /// Exclusive end index of m_data; every read is guarded against it.
  /// </summary>
  private int m_end;

  public TextTokenizer()
  {
  }

  public void Init( string data )
  {
    m_data = data;
    m_currentPos = 0;
    m_end = m_data.Length;
  }

  public string StringValue()
  {
    return m_stringValue;
  }

  public TokenType ReadNextToken()
  {
    SkipWhite();
    
    if ( m_currentPos >= m_end )
    {
      // Once the data runs out, every further call returns TOKEN_END again.
      m_currentToken = TokenType.TOKEN_END;
      
      return m_currentToken;
    }
    
    // This character is consumed even for a word; ReadString steps back one position to include it
    // in the word.
    Char c = ReadChar();
    if ( c == '[' )
    {
      m_currentToken = TokenType.TOKEN_LEFT_BRACE;
    }
    else if ( c == ']' )
    {
      m_currentToken = TokenType.TOKEN_RIGHT_BRACE;
    }
    else
    {
      m_currentToken = TokenType.TOKEN_STRING;
      ReadString();
    }
    
    return m_currentToken;
  }

  public TokenType CurrentToken()
  {
    return m_currentToken;
  }

  public char ReadChar()
  {
    // No bounds check here; every caller checks m_currentPos against m_end first.
    char temp = m_data[ m_currentPos ];
    m_currentPos++;

    return temp;
  }

  public void SkipWhite()
  {
    while ( m_currentPos < m_end )
    {
      Char c = ReadChar();
      if ( !char.IsWhiteSpace( c ) )
      {
        // Steps back so the non-whitespace character is left for the next read.
        m_currentPos--;
        return;
      }
    }
  }

  public void ReadString()
  {
    int strStart = m_currentPos;
    int whiteChars = 0;

    // start lies one before the current position so that it covers the character already consumed
    // by ReadNextToken. For "ab c": 'a' is read at 0, start is 0, the space read at index 2 gives
    // stop 3, and the substring has length 2, "ab".
    int start = strStart - whiteChars - 1;
    
    while ( m_currentPos < m_end )
    {
      Char c = ReadChar();
      if ( char.IsWhiteSpace( c ) ||
          c == '[' ||
          c == ']' )
      {
        int stop = m_currentPos - whiteChars;
        m_stringValue = m_data.Substring( start, stop - start - 1 );

        // The delimiter is pushed back so that a following '[' or ']' becomes its own token.
        m_currentPos--;
        return;
      }
    }
    
    // A word that runs to the end of the data takes everything from start onward.
    m_stringValue = m_data.Substring( start, m_data.Length - start );
  }
}

/*
 * Unity component that runs a text terminal with a code editor. Each frame Update handles global
 * modifier shortcuts, then dispatches on m_terminalState to one handler: node map, code editing,
 * stepped running, saving or loading. It then refreshes the output pane. The editor keeps source
 * as m_text rows plus a row/column cursor. formatSource turns that into numbered, indent-coloured
 * rich text with cursor or current-line highlights, and centerOnLine trims it to fit. m_rendered
 * caches the last drawn text so the input mesh is rebuilt only on change, and setState nulls it to
 * force a redraw. Output lines collect in m_output, and m_updateOut marks that pane dirty for
 * updateOutput. Start must run first, since it finds both meshes and loads the level.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;

public class Terminal : MonoBehaviour 
{
	/// <summary>
	/// Lines starting with a block keyword indent the lines after them; else and elsif also match
	/// the unindent regex, so they sit one level out while their bodies stay in.
	/// </summary>
	private static readonly Regex m_indentRegex = new Regex("^[\\s\\n]*((if)|(else)|(while)|(for)|(func)|(elsif))\\b");
	private static readonly Regex m_unIndentRegex = new Regex("^[\\s\\n]*((endif)|(else)|(endwhile)|(endfor)|(endfunc)|(elsif))\\b");
	/// <summary>
	/// Everything from a '$' to the end of the line is a comment; m_commentColor wraps it through
	/// the $1 backreference.
	/// </summary>
	private static readonly Regex m_commentRegex = new Regex("(\\$.*)");
	/// <summary>
	/// Wraps the cursor character in white text on a white highlight, forming a block cursor.
	/// </summary>
	private static readonly string m_markOn = RenderingUtils.getColorTag(255, 255, 255)+RenderingUtils.getMarkTag(255, 255, 255);
	private static readonly string m_markOff = RenderingUtils.getColorTagOff()+RenderingUtils.getMarkTagOff();
	private static readonly string m_commentColor = RenderingUtils.getColorTag(170, 0, 170)+"$1"+RenderingUtils.getColorTagOff();
    private TextMeshPro m_inMesh;
    private TextMeshPro m_outMesh;

	private TERMINAL_STATE m_terminalState;
	private OUTPUT_STATE m_outputState;
	private bool m_updateOut;
    /// <summary>
    /// Editor buffer with one string per row; handlers index m_text[m_cursorRow], so it must keep
    /// at least one row.
    /// </summary>
    private List<string> m_text = new List<string>{string.Empty};

    private string m_rendered;
    private List<string> m_output = new List<string>();
    
    private int m_cursorRow = 0;
    private int m_cursorCol = 0;
    /// <summary>
    /// Backspace repeat timer in seconds; set to -1 on release, so the next press deletes at once.
    /// </summary>
    private double m_holdBackspace;
	
	/// <summary>
	/// Name typed in the save screen, without the ".agr" extension that is added on save.
	/// </summary>
	private string m_fileName = "default";
	private int m_fileNameCol = 0;
    private int m_selectedFile = 0;

    private Level m_level;
    /// <summary>
    /// Index into m_level.m_machines; index 0 shows the editable buffer and any other index shows
    /// that machine's source read-only.
    /// </summary>
    private int m_currentMachine;

    private List<NodeMap> m_nodeMaps = new List<NodeMap>{new NodeMap(NodeMap.NODE_MAP_MODE.TUTORIALS), new NodeMap(NodeMap.NODE_MAP_MODE.PROGRAMMING), new NodeMap(NodeMap.NODE_MAP_MODE.HACKING) };
    private int m_currentNodeMap = 0;

    private int m_nodeMapCursorX = 0;
    private int m_nodeMapCursorY = 0;

    private bool m_running = false;
    private float m_stepTime = 0.4f;
    /// <summary>
    /// Accumulates frame time while m_running; a step fires once it exceeds m_stepTime.
    /// </summary>
    private float m_stepCounter = 0.0f;

	/// <summary>
	/// DEFAULT lists machine messages; IN_OUT lists the level's input, expected output and actual
	/// output.
	/// </summary>
	private enum OUTPUT_STATE
	{
		DEFAULT,
		IN_OUT,
	}

	private enum TERMINAL_STATE
	{
		NODE_MAP,
		CODE,
		CODE_RUN,
		FILE_SAVE,
		FILE_LOAD,
		MAXSTATE
	}

	void Start () 
	{
        // Loads the sandbox level first, so m_level is set before any handler or updateOutput uses
        // it.
        m_level = LevelLoader.load(LevelLoader.LEVEL_ENUM.TUTORIAL_SANDBOX);
        // Expects scene objects named "in" and "out" that carry TextMeshPro components.
        m_inMesh = GameObject.Find("in").GetComponent<TextMeshPro>();
        m_outMesh = GameObject.Find("out").GetComponent<TextMeshPro>();

		resetOut();
		Storage.loadGameState();
	}

	private void resetIn()
	{
		// Leaves one empty row so the cursor at (0,0) indexes a valid row.
		m_text = new List<string>{string.Empty};
        m_cursorCol = m_cursorRow = 0;
	}

	private void clearOut()
	{
        m_output.Clear();
        m_updateOut = true;
	}

	private void addToOut(string msg)
	{
        m_output.Add(msg);
        m_updateOut = true;
	}

    private void setState(TERMINAL_STATE s)
    {
        m_terminalState = s;
        // Force update.
        m_rendered = null;
    }

    private void addToOutRange(List<string> msgs)
	{
        m_output.AddRange(msgs);
        m_updateOut = true;
    }

	private void resetOut()
	{
		clearOut();
		addToOut("Output:");
	}

    /// <summary>
    /// Prints each variable of the user machine as "name - value".
    /// </summary>
    private void dumpVars()
    {
        addToOut("Variables:");
        Dictionary<string, System.Object> vars = m_level.m_userMachine.getVariables();
        foreach( string k in vars.Keys )
        {
            addToOut(k + " - " + vars[k]);   
        }
    }

    /// <summary>
    /// col must lie within 0..orig.Length; for example "abc", "X", 1 gives "aXbc".
    /// </summary>
    private string insertIntoStringOnCursor(string orig, string insert, int col)
    {
        return orig.Substring(0, col) + insert + orig.Substring(col, orig.Length - col);
    }

    /// <summary>
    /// Estimates a per-line height from the full measured height and drops one line per pass until
    /// the estimate fits the input mesh. While the cursor is in the upper half it drops from the
    /// bottom; otherwise it drops from the top and shifts the cursor index to follow. Because the
    /// height is reduced by an average and not remeasured, the fit is approximate.
    /// </summary>
    private List<string> centerOnLine(int line, List<string> lines)
    {
        string echo = string.Join("\n", lines.ToArray());
        int cursorRow = line;
        float clientHeight = m_outMesh.GetPreferredValues(echo).y;
		float approxHeight = clientHeight/lines.Count;

		while( clientHeight > m_inMesh.rectTransform.rect.height && lines.Count != 0 )
		{
			// Sigh I don't know how to do it perfectly so I'm just going to remove the last line when the cursor is " in the middle".
			// Eventually it probably will make the out terminal shake since you can't really fit rows nicely into pixels.
			clientHeight -= approxHeight;
			if( cursorRow < lines.Count/2 )
			{
				lines.RemoveAt(lines.Count-1);
			}
			else
			{
				--cursorRow;
				lines.RemoveAt(0);
			}
		}

        return lines;
    }

    /// <summary>
    /// For each row, the unindent check runs before the prefix and the indent increment runs after
    /// it. The block keyword line therefore stays at the outer level and the lines it opens are
    /// indented. Example: "if x", "y", "endif" render at levels 0, 1, 0, with two spaces per level.
    /// Each row gets a tint from its indent level, a green left-aligned number such as "7   : ",
    /// and optional current-line highlight tags.
    /// </summary>
    private string formatSource(string source, bool cursor=false, Line markLine=null)
    {
        List<string> lines = new List<string>(source.Split('\n'));
        int indentLevel = 0;
        for( int i = 0; i < lines.Count; ++i )
        {
            bool matchIndent = m_indentRegex.IsMatch(lines[i]);
            string markOnLine = string.Empty;
            string markOffLine = string.Empty;
            if( m_unIndentRegex.IsMatch(lines[i]) )
            {
                indentLevel = Math.Max(indentLevel - 1, 0);
            }

            // Splits the row around the cursor column and highlights the character under it, or a
            // "_" past the end. Example: "abc" at col 1 gives "a"+mark+"b"+off+"c", and at col 3
            // gives "abc"+mark+"_"+off.
            if( cursor && i == m_cursorRow )
            {
				string tmp = string.Empty;
				if(m_cursorCol > 0)
				{
					tmp += lines[i].Substring(0, m_cursorCol);
				}
				tmp += m_markOn;
				if(m_cursorCol >= lines[i].Length)
				{
					tmp += "_";
				}
				else
				{
					tmp += lines[i].Substring(m_cursorCol, 1);
				}
				tmp += m_markOff;
				if(m_cursorCol < lines[i].Length)
				{
					tmp += lines[i].Substring(m_cursorCol+1, lines[i].Length-m_cursorCol-1);
				}
				lines[i] = tmp;
            }

            if( markLine != null && markLine.m_line == i )
            {
                markOffLine = RenderingUtils.getMarkTagOff();
                markOnLine = RenderingUtils.getMarkTag(127,127,127);
            }
            // Comment colouring runs after the cursor tags are inserted, so a cursor inside a
            // comment ends up inside the comment colour span.
            lines[i] = RenderingUtils.getIndentLevelTag(indentLevel) + "<color=green>" + string.Format("{0,-4}: ", i) + RenderingUtils.getColorTagOff()
                + new string(' ', indentLevel*2) + markOnLine
                + m_commentRegex.Replace(lines[i], m_commentColor) + markOffLine
                + RenderingUtils.getColorTagOff();

            if(matchIndent)
            {
                indentLevel++;
            }

        }

        // Appends one extra closing colour tag to the last row for each block still open at the
        // end.
        while( indentLevel > 0 )
        {
            lines[lines.Count-1] += "</color>";
            --indentLevel;
        }

        // The editor passes cursor and run mode passes markLine, so each view is trimmed around
        // its own line of interest.
        if( cursor ) lines = this.centerOnLine(m_cursorRow, lines);
        if( markLine != null ) lines = this.centerOnLine(markLine.m_line, lines);
       
        return string.Join("\n", lines.ToArray());
    }

	private void cursorDown(bool start=false)
	{
		// Clamps the row to the last one; the column goes to 0 or is clamped to the new row's
		// length.
		m_cursorRow = Math.Min(m_cursorRow+1, m_text.Count-1);
		if( start )
		{
			m_cursorCol = 0;
		}
		else
		{
			m_cursorCol = Math.Min(m_cursorCol, m_text[m_cursorRow].Length);
		}
	}

	private void cursorUp(bool end=false)
	{
		// Clamps the row at 0; the column goes to the row's end or is clamped to its length.
		m_cursorRow = Math.Max(m_cursorRow-1, 0);
		if( end )
		{
			m_cursorCol = m_text[m_cursorRow].Length;
		}
		else
		{
			m_cursorCol = Math.Min(m_cursorCol, m_text[m_cursorRow].Length);
		}
	}

    private string getOut()
    {
        // Prefixes the level goal to the output lines, and updateOutput measures this same string
        // to decide what fits.
        return RenderingUtils.monospace("<color=green>Goal:\n  " + m_level.m_levelDescription + "</color>\n" + string.Join("\n", m_output.ToArray()));
    }

    private void updateOutput()
    {
        // DEFAULT mode appends any machine messages each frame, then drops the oldest lines until
        // the measured text fits the output mesh.
        if( m_outputState == OUTPUT_STATE.DEFAULT )
        {
            foreach( Machine machine in m_level.m_machines )
            {
                foreach( string msg in machine.getTerminalMessages() )
                {
                    this.addToOut(machine.getName() + ": " + msg);
                }
            }
            if( m_updateOut )
            {
                while( m_outMesh.GetPreferredValues(this.getOut()).y > m_outMesh.rectTransform.rect.height && m_output.Count > 0 )
                {
                    m_output.RemoveAt(0);
                }

                m_outMesh.text = this.getOut();
            }
        }
        else
        {
            // IN_OUT mode rebuilds the whole listing from the level's input, expected output and
            // actual output, without height trimming.
            if( m_updateOut )
            {
                string s = "Will change every time the program is run.\nInput:\n";
                foreach( object o in m_level.m_originalInput )
                {
                    s += o.ToString()+"\n";
                }
                s += "\nExpected output:\n";
                foreach( object o in m_level.m_expectedOutput )
                {
                    s += o.ToString()+"\n";
                }
                s += "\nActual output:\n";
                foreach( object o in m_level.m_output )
                {
                    s += o.ToString()+"\n";
                }
                m_outMesh.text = RenderingUtils.monospace(s);
            }
        }
        // Cleared in both modes, so a change in one mode does not carry over after switching.
        m_updateOut = false;
    }

    private bool modkeyDown()
    {
        // Alt, AltGr or either Control key counts as the modifier for shortcuts.
        return Input.GetKey(KeyCode.LeftAlt) || Input.GetKey(KeyCode.RightAlt)
            || Input.GetKey(KeyCode.AltGr) || Input.GetKey(KeyCode.LeftControl)
            || Input.GetKey(KeyCode.RightControl);
    }

    /// <summary>
    /// Trace from release (value -1): the first frame is below -0.99, so it deletes, and the value
    /// becomes max(-1.07, -0.4) = -0.4. The next delete waits until time pushes it to 0.07, about
    /// 0.47 s. After that each delete subtracts only 0.07, so deletes repeat roughly every 0.07 s
    /// while the key is held.
    /// </summary>
    private string handleBackspace(string input, ref int col)
    {
        // Since Unity's input keys do not work like GLFW, we have to fake the pressed being called once and then have a delay until it is called again ...
        if(m_holdBackspace >= 0.07 || m_holdBackspace < -0.99)
        {
            if(col > 0)
            {
                input = input.Substring(0, col-1) + input.Substring(col, input.Length-col);
                col = col - 1;
            }
            m_holdBackspace = Math.Max( m_holdBackspace-0.07, -0.4 );
        }
        m_holdBackspace += Time.deltaTime;
        return input;
    }

    /// <summary>
    /// Input.inputString holds the characters typed this frame; after filtering they are inserted
    /// at col, and col advances by their length.
    /// </summary>
    private string handleTextInput(string text, ref int col)
    {
        // We override \b and \n ...
        string input = CompilerUtils.InputRegex.Replace(Input.inputString, string.Empty);
        text = this.insertIntoStringOnCursor(text, input, col);
        col = col + input.Length;
        return text;
    }

    /// <summary>
    /// Applies each arrow pressed this frame with no clamping; callers clamp the result. The save
    /// and load screens pass one variable as both x and y, so left/up decrement it and right/down
    /// increment it.
    /// </summary>
    private void handleMovementInput(ref int x, ref int y, ref bool moved)
    {
        if( Input.GetKeyDown(KeyCode.LeftArrow) )
        {
            x -= 1;
            moved = true;
        }
        if( Input.GetKeyDown(KeyCode.RightArrow) )
        {
            x += 1;
            moved = true;
        }
        if( Input.GetKeyDown(KeyCode.UpArrow) )
        {
            y -= 1;
            moved = true;
        }
        if( Input.GetKeyDown(KeyCode.DownArrow) )
        {
            y += 1;
            moved = true;
        }
    }

    /// <summary>
    /// Compiles the whole buffer into the user machine. On a CompilerException it writes the
    /// message to the output and returns false, so callers neither run nor change state. A
    /// successful compile while Y is pressed also clears the buffer.
    /// </summary>
    private bool insertCode()
    {
		try
		{
		   m_level.m_userMachine.insertCode(Compiler.compile(string.Join("\n", m_text.ToArray())));
			if( Input.GetKeyDown(KeyCode.Y) )
			{
				this.resetIn();
			}
		}
		catch( CompilerException e )
		{
			this.addToOut("Compiler exception:");
			this.addToOut(e.m_msg);
			return false;
		}
        return true;
    }

    private void handleTab()
    {
        // When the level has expected output, Tab toggles the output pane; otherwise it cycles the
        // viewed machine modulo the machine count. m_rendered is nulled in both cases so the input
        // mesh redraws.
        if( Input.GetKeyDown(KeyCode.Tab) )
        {
            if( m_level.m_expectedOutput != null )
            {
                if( m_outputState == OUTPUT_STATE.DEFAULT )
                {
                    m_outputState = OUTPUT_STATE.IN_OUT;
                }
                else
                {
                    m_outputState = OUTPUT_STATE.DEFAULT;
                }
                m_updateOut = true;
            }
            else
            {
                m_currentMachine = (m_currentMachine+1)%m_level.m_machines.Count;
            }
            m_rendered = null;
        }
    }

	void Update () 
	{
		// These shortcuts are checked in every state before dispatch; Z only toggles between CODE
		// and NODE_MAP.
		if( this.modkeyDown() )
		{
			if( Input.GetKeyDown(KeyCode.Z) )
			{
				if( m_terminalState == TERMINAL_STATE.CODE )
				{
					this.setState(TERMINAL_STATE.NODE_MAP);
				}
				else if( m_terminalState == TERMINAL_STATE.NODE_MAP )
				{
					this.setState(TERMINAL_STATE.CODE);
				}
			}
			if( Input.GetKeyDown( KeyCode.P ) )
			{
				Storage.resetGameState();
			}
			if( Input.GetKeyDown( KeyCode.U ) )
			{
				Storage.setAllWonGameState();
			}
		}
        
        
        if( m_terminalState == TERMINAL_STATE.NODE_MAP )
        {
            this.renderAndHandleNodeMap();
        }
        else if( m_terminalState == TERMINAL_STATE.CODE )
        {
            this.renderAndHandleTerminal();
        }
        else if( m_terminalState == TERMINAL_STATE.FILE_SAVE )
        {
            this.renderAndHandleSave();
        }
        else if( m_terminalState == TERMINAL_STATE.FILE_LOAD )
        {
            this.renderAndHandleLoad();
        }
        else if( m_terminalState == TERMINAL_STATE.CODE_RUN )
        {
            this.renderAndHandleCodeRun();
        }

        // Runs after the state handler, so messages and flags set this frame show on the same
        // frame.
        this.updateOutput();
	}

    /// <summary>
    /// Steps once per A press, or once per frame while auto-running and the counter exceeds
    /// m_stepTime. A true result from m_level.step returns to the editor. Nulling m_rendered after
    /// a step forces the current-line highlight to redraw.
    /// </summary>
    private void renderAndHandleCodeRun()
    {

        this.handleTab();

        if( Input.GetKeyDown(KeyCode.Space) )
        {
            m_running = !m_running;
            m_rendered = null;
        }

        if( Input.GetKeyDown(KeyCode.C) )
        {
            this.setState(TERMINAL_STATE.CODE);
            return;
        }
        
        if( Input.GetKeyDown(KeyCode.A) || (m_running && m_stepCounter > m_stepTime) )
        {
            m_updateOut = true;
            if(m_level.step(false))
            {
				this.setState(TERMINAL_STATE.CODE);
                return;
            }
            m_rendered = null;

        }
        
        // Redraws only when the viewed machine's source differs from the cache; pausing, stepping
        // or Tab null the cache so the state text and highlight refresh.
        if( m_rendered != m_level.m_machines[m_currentMachine].getCode().source )
        {
            m_rendered = m_level.m_machines[m_currentMachine].getCode().source;
            m_inMesh.text = RenderingUtils.monospace("C to stop, A to advance, space to pause/unpause\nState: "+(m_running?"RUNNING":"PAUSED")+"\nRUN MODE source (TAB to swap machine, name: "
                    + m_level.m_machines[m_currentMachine].getName()
                    + "):\n"+this.formatSource(m_rendered, false, m_level.m_machines[m_currentMachine].getCurrentLine()));
            
        }

        // Trace with m_stepTime 0.4: the counter reaches 0.45, a step fires, and the counter drops
        // to 0.05 plus this frame's time. Only one interval is subtracted and one step taken per
        // frame.
        if( m_running )
        {
            // Delicious hack so we don't hold on to a ton of steps if they are slow.
            if( m_stepCounter > m_stepTime )
            {
                m_stepCounter -= m_stepTime;
            }
            m_stepCounter += Time.deltaTime;
        }

    }

    /// <summary>
    /// Typed characters insert at m_fileNameCol, and Backspace repeats through handleBackspace.
    /// Return saves m_text for the current level as name + ".agr", logs the path and returns to the
    /// editor.
    /// </summary>
    private void renderAndHandleSave()
    {
        bool movement = false;
        if( Input.anyKeyDown )
        {
			m_fileName = this.handleTextInput(m_fileName, ref m_fileNameCol);
        }

        // Buttons pressed will be auto repeated
        if(Input.GetKey(KeyCode.Backspace))
        {
            m_fileName = this.handleBackspace(m_fileName, ref m_fileNameCol);
            if(m_fileName == null)
            {
                m_fileName = string.Empty;
            }
        }
        else
        {
            // Resetting to -1 on release makes the next Backspace press delete immediately.
            m_holdBackspace = -1;
        }


        if( Input.GetKeyDown(KeyCode.Return) )
        {
			string filePath = m_fileName + ".agr";
            addToOut("File saved as: " + filePath);
            Storage.saveScript(m_level.m_level, filePath, this.m_text);
            this.setState(TERMINAL_STATE.CODE);
        }

        this.handleMovementInput(ref m_fileNameCol, ref m_fileNameCol, ref movement);
        if(movement)
        {
			// The column may reach the name length but not beyond it, so the cursor never enters
			// the extension.
			m_fileNameCol = Math.Max(0, Math.Min(m_fileNameCol, m_fileName.Length));
        }

		// Draws the name plus extension with the character under the cursor highlighted; at the
		// end of the name the highlight falls on the extension's dot.
		string tmpRendered = m_fileName + ".agr";
		string tmp = string.Empty;
		if(m_fileNameCol > 0)
		{
			tmp += tmpRendered.Substring(0, m_fileNameCol);
		}
		tmp += m_markOn;
		if(m_fileNameCol >= tmp.Length)
		{
			tmp += "_";
		}
		else
		{
			tmp += tmpRendered.Substring(m_fileNameCol, 1);
		}
		tmp += m_markOff;
		if(m_fileNameCol < tmpRendered.Length)
		{
			tmp += tmpRendered.Substring(m_fileNameCol+1, tmpRendered.Length-m_fileNameCol-1);
		}
        m_inMesh.text = RenderingUtils.monospace(tmp);
    }

    /// <summary>
    /// Reads the script list for the current level each frame. Return loads the selected script
    /// into m_text, resets the cursor and switches to the editor. Arrows move the selection,
    /// clamped to the list.
    /// </summary>
    private void renderAndHandleLoad()
    {
        bool movement = false;

        List<string> scripts = Storage.getScriptsInFolder(m_level.m_level);
        // With no saved script there is nothing to pick, and no key would leave this state.
        if( scripts.Count == 0 )
        {
            this.addToOut("No saved scripts");
            this.setState(TERMINAL_STATE.CODE);
            return;
        }

        if( Input.GetKeyDown(KeyCode.Return) )
        {
            string currentScript = scripts[m_selectedFile];
            this.m_text = Storage.loadScript(m_level.m_level, currentScript);
            this.addToOut("Loaded file: " + currentScript);
            this.setState(TERMINAL_STATE.CODE);
            m_cursorCol = m_cursorRow = 0;
        }

        this.handleMovementInput(ref m_selectedFile, ref m_selectedFile, ref movement);
        if(movement)
        {
            m_selectedFile = Math.Max(0, Math.Min(m_selectedFile, scripts.Count-1));
        }
        // Highlights the selected entry in this frame's local list only; the list is fetched again
        // next frame.
        scripts[m_selectedFile] = m_markOn + scripts[m_selectedFile] + m_markOff;
        m_inMesh.text = RenderingUtils.monospace(String.Join("\n", scripts.ToArray()));
    }

    /// <summary>
    /// Tab cycles the node maps and sets movement, so restrictPos clamps the cursor into the new
    /// map. Return on a DONE or UNLOCKED node loads its level, clears the buffer to one empty row
    /// and resets the cursor, viewed machine and output mode. setup runs only for levels with a
    /// generator. L and U remove or add the node's level in the won set.
    /// </summary>
    private void renderAndHandleNodeMap()
    {
        bool movement = false;
        if( Input.GetKeyDown(KeyCode.Tab) )
        {
            m_currentNodeMap = (m_currentNodeMap + 1)%m_nodeMaps.Count;
            movement = true; // Dirty hack to make this work
        }
        NodeMap currentMap = m_nodeMaps[ m_currentNodeMap ];

        this.handleMovementInput(ref m_nodeMapCursorX, ref m_nodeMapCursorY, ref movement);
        if( movement ) currentMap.restrictPos(ref m_nodeMapCursorX, ref m_nodeMapCursorY);

        if( Input.GetKeyDown(KeyCode.Return) )
        {
            NodeMap.NODE_STATE state = currentMap.getNodeState(m_nodeMapCursorX, m_nodeMapCursorY);
            if( state == NodeMap.NODE_STATE.DONE || state == NodeMap.NODE_STATE.UNLOCKED )
            {
                LevelNode node = currentMap.m_nodes[m_nodeMapCursorX][m_nodeMapCursorY];
                m_level = LevelLoader.load( node.m_level );
                m_text.Clear();
                m_text.Add( string.Empty );
                m_outputState = OUTPUT_STATE.DEFAULT;
                m_cursorCol = m_cursorRow = 0;
                m_currentMachine = 0;
                
                if( m_level.m_levelGenerator != null ) m_level.setup();
                this.setState( TERMINAL_STATE.CODE );
                m_updateOut = true;
                return;
            }
        }

        if( Input.GetKeyDown(KeyCode.L) )
        {
            GameState.Instance.removeFromWon( currentMap.getNode( m_nodeMapCursorX, m_nodeMapCursorY ).m_level );
        }
        if( Input.GetKeyDown( KeyCode.U ) )
        {
            GameState.Instance.addToWon(currentMap.getNode( m_nodeMapCursorX, m_nodeMapCursorY ).m_level);
        }
        NodeMapViewer.showMap( currentMap, m_inMesh, m_nodeMapCursorX, m_nodeMapCursorY );
        // Storing the drawn map text means the editor's comparison with its own text differs, so
        // the editor redraws after switching.
        m_rendered = m_inMesh.text;
    }

    /// <summary>
    /// With the modifier held: R or Y compile and run the level fully, reporting machine errors
    /// with their line. S and L open the save and load screens, O clears the output, D clears the
    /// buffer, M soft-resets the user machine and V dumps its variables. Space or Return compile
    /// and enter step mode, auto-running for Space and paused for Return. Without the modifier, the
    /// handler either shows a read-only machine or edits the buffer.
    /// </summary>
    private void renderAndHandleTerminal()
    {
        bool modkey = false;
        bool force = false;
        int prevCol = m_cursorCol;
        int prevRow = m_cursorRow;

        this.handleTab();

        if( this.modkeyDown() )
        {
            modkey = true;
            if( Input.GetKeyDown(KeyCode.R) || Input.GetKeyDown(KeyCode.Y) )
            {
				if(this.insertCode())
				{
					try
					{
                        m_updateOut = true;
						// Resets the level before each full run, so state from an earlier run does
						// not carry over.
						m_level.reset();
						m_level.run(false);
					}
					catch(MachineException e)
					{
						this.addToOut("Machine exception (on " + e.m_machine.getName() + "):");
						this.addToOut(e.m_msg);
						Line m = e.m_machine.getCurrentLine();
						if( m != null )
						{
							this.addToOut("Line: " + m.m_line + " - " + m.m_source);
						}
						else
						{
							this.addToOut("Error, could not retrieve line");
						}
					}
					catch(SystemException e)
					{
						this.addToOut("System exception:");
						this.addToOut(e.m_msg);
					}
				}

                // Forces a redraw even when the text and cursor are unchanged.
                force = true;
            }

            if( Input.GetKeyDown(KeyCode.S) )
            {
                this.setState(TERMINAL_STATE.FILE_SAVE);
                m_fileNameCol = 0;
                return;
            }

            if( Input.GetKeyDown(KeyCode.L) )
            {
                this.setState(TERMINAL_STATE.FILE_LOAD);
                m_selectedFile = 0;
                return;
            }

            if( Input.GetKeyDown(KeyCode.O) )
            {
                this.resetOut();
            }

			if( Input.GetKeyDown(KeyCode.D) )
			{
				this.resetIn();
			}

			if( Input.GetKeyDown(KeyCode.M) )
			{
				this.addToOut("Machine reset!");
				m_level.m_userMachine.softReset(false);
				force = true;
			}

            if( Input.GetKeyDown(KeyCode.V) )
            {
                this.dumpVars();
            }

            if( Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.Return) )
            {
                if( this.insertCode() )
                {
                    this.setState(TERMINAL_STATE.CODE_RUN);
                    m_level.reset();

                    if( Input.GetKeyDown( KeyCode.Space ) )
                    {
                        m_running = true;
                        m_stepCounter = 0.0f;
                    }
                    else
                    {
                        m_running = false;
                        m_stepCounter = 0.0f;
                    }
                    m_updateOut = true;
                }
                // Returns whether or not compilation succeeded, so this Return press is not also
                // handled below as a line split.
                return;
            }
        }

        // Any machine other than index 0 is shown read-only, with no editing keys handled.
        if( m_currentMachine != 0 )
        {

            if( m_rendered != m_level.m_machines[m_currentMachine].getCode().source )
            {
                m_rendered = m_level.m_machines[m_currentMachine].getCode().source;
                m_inMesh.text = RenderingUtils.monospace("READ ONLY Target source (TAB to swap machine, name: "
                        + m_level.m_machines[m_currentMachine].getName()
                        + "):\n"+this.formatSource(m_rendered));
                
            }
        }
        else
        {
            // Skipped while a modifier is held, so shortcut letters are not typed into the buffer.
            if( Input.anyKeyDown && !modkey )
            {
                m_text[m_cursorRow] = this.handleTextInput(m_text[m_cursorRow], ref m_cursorCol);
            }

            // Splits the row at the cursor: "abcd" at col 2 becomes "ab" and a new row "cd", with
            // the cursor at the start of "cd".
            if( Input.GetKeyDown(KeyCode.Return) )
            {
                string tmp = m_text[m_cursorRow];
                m_text[m_cursorRow] = tmp.Substring(0, m_cursorCol);
                m_text.Insert(m_cursorRow+1, tmp.Substring(m_cursorCol, tmp.Length-m_cursorCol));
                m_cursorRow++;
                m_cursorCol = 0;
            }

            // Uses the same repeat timing as handleBackspace, inline because it can also join
            // rows. At column 0 it appends the row to the previous one and puts the cursor at the
            // old end: rows "ab","cd" with the cursor at (1,0) become "abcd" with the cursor at
            // (0,2).
            if( Input.GetKey(KeyCode.Backspace) )
            {
                if(m_holdBackspace >= 0.07 || m_holdBackspace < -0.99)
                {
                    if(m_cursorCol > 0)
                    {
                        m_text[m_cursorRow] = m_text[m_cursorRow].Substring(0, m_cursorCol-1) + m_text[m_cursorRow].Substring(m_cursorCol, m_text[m_cursorRow].Length-m_cursorCol);
                        m_cursorCol--;
                    }
                    else if(m_cursorRow > 0)
                    {
                        string tmp = m_text[m_cursorRow];
                        m_text.RemoveAt( m_cursorRow );
                        m_cursorRow--;
                        m_cursorCol = m_text[m_cursorRow].Length;
						m_text[m_cursorRow] += tmp;
                    }
                    m_holdBackspace = Math.Max( m_holdBackspace-0.07, -0.4 );
                }
                m_holdBackspace += Time.deltaTime;
            }
            else
            {
                m_holdBackspace = -1;
            }

            if( Input.GetKeyDown(KeyCode.LeftArrow) )
            {
                // If we are at the start go to the end of the previous line.
                if(m_cursorCol == 0 && m_cursorRow > 0)
                {
                    this.cursorUp(true);
                }
                else
                {
                    m_cursorCol = Math.Max(m_cursorCol-1, 0);
                }

            }
                
            // At the end of a row that is not the last, Right moves to column 0 of the next row;
            // otherwise it moves right, clamped to the row length.
            if( Input.GetKeyDown(KeyCode.RightArrow) )
            {
                // If we are at the end go to the start of the lines.
                if(m_cursorCol == m_text[m_cursorRow].Length && m_cursorRow < m_text.Count-1)
                {
                    this.cursorDown(true);
                }
                else
                {
                    m_cursorCol = Math.Min(m_cursorCol+1, m_text[m_cursorRow].Length);
                }
            }

            if( Input.GetKeyDown(KeyCode.UpArrow) )
            {
                this.cursorUp(false);
            } 
                
            if( Input.GetKeyDown(KeyCode.DownArrow) )
            {
                this.cursorDown();
            }
            if( Input.GetKeyDown(KeyCode.Home) )
            {
                m_cursorCol = 0;
            }
            if( Input.GetKeyDown(KeyCode.End) )
            {
                m_cursorCol = m_text[m_cursorRow].Length;
            }

            string actualText = String.Join("\n", m_text.ToArray());
            // Redraws when the text, cursor position or force flag changed since the last draw.
            if( m_rendered != actualText || m_cursorCol != prevCol || m_cursorRow != prevRow || force)
            {
                m_rendered = actualText;
                string other = string.Empty;
                // The hint matches handleTab: several machines mean Tab cycles machines, otherwise
                // expected output means Tab toggles the examples pane.
                if( m_level.m_machines.Count > 1 )
                {
                    other = "TAB to view other machines, ";
                }
                else if( m_level.m_expectedOutput != null )
                {
                    other = "TAB to view input/output examples, ";
                }
                m_inMesh.text = RenderingUtils.monospace("ctrl-space to run, ctrl+enter to go step by step\n"+
                            "cltr+z to return to node map, ctrl+r to fast run\n"+ 
                            "Your source ("+other+"name: hacker):\n"+this.formatSource(actualText, true));

            }
        }
    }
}

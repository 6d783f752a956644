// Part of the SQL Server stand-in (see Program.cs): the databases, one SQLite file each, and a
// session that carries out T-SQL on them. ScriptDom splits and reads the T-SQL; statements that
// SQLite can run are rewritten token by token (db..table, [max], identity, N'', '+' on strings,
// FOR XML PATH('')); the rest (USE, databases, variables, IF, procedures) is done here.
using System.Text;
using Microsoft.Data.Sqlite;
using Microsoft.SqlServer.TransactSql.ScriptDom;

enum ColumnKind { Integer, Bit, Float, Text }

record ResultColumn(string Name, ColumnKind Kind);

interface IResultSink
{
    void ResultSet(IList<ResultColumn> columns, IList<object[]> rows);
    void RowsAffected(long count);
    void Error(int number, byte severity, string message, int line);
    void DatabaseChanged(string from, string to);
}

sealed class SqlError : Exception
{
    public SqlError(int number, string message) : base(message) { Number = number; }
    public int Number { get; }
}

sealed class Server
{
    readonly object gate = new object();

    public Server(string folder, string user, string password)
    {
        Folder = folder;
        User = user;
        Password = password;
        Directory.CreateDirectory(folder);
        if (Find("master") == null)
            Create("master");
    }

    public string Folder { get; }
    public string User { get; }
    public string Password { get; }
    /// <summary>Counts the creates and drops, so sessions know when to look at the files again.</summary>
    public int Generation { get; private set; }

    public string FileOf(string name) => Path.Combine(Folder, name + ".sqlite");

    public List<string> Databases()
    {
        lock (gate)
            return Directory.GetFiles(Folder, "*.sqlite").Select(Path.GetFileNameWithoutExtension).ToList();
    }

    public string Find(string name) => Databases().FirstOrDefault(d => d.Equals(name, StringComparison.OrdinalIgnoreCase));

    public void Create(string name)
    {
        lock (gate)
        {
            if (Find(name) != null)
                throw new SqlError(1801, $"Database '{name}' already exists. Choose a different database name.");
            using (var conn = new SqliteConnection($"Data Source={FileOf(name)};Pooling=False"))
            {
                conn.Open();
                using var cmd = conn.CreateCommand();
                cmd.CommandText = "CREATE TABLE sys_objects (object_id INTEGER PRIMARY KEY AUTOINCREMENT, name TEXT COLLATE NOCASE, type TEXT, definition TEXT)";
                cmd.ExecuteNonQuery();
            }
            Generation++;
        }
    }

    public void Drop(string name)
    {
        lock (gate)
        {
            string found = Find(name) ?? throw new SqlError(3701, $"Cannot drop the database '{name}', because it does not exist or you do not have permission.");
            File.Delete(FileOf(found));
            Generation++;
        }
    }
}

sealed class Session : IDisposable
{
    static readonly TSql160Parser Parser = new TSql160Parser(true);
    readonly Server server;
    readonly string loginDatabase;
    SqliteConnection conn;
    int generation;
    bool inTransaction;

    public Session(Server server, string database)
    {
        this.server = server;
        loginDatabase = database;
        Open(database);
    }

    public string Database { get; private set; }

    void Open(string database)
    {
        conn?.Dispose();
        generation = server.Generation;
        Database = server.Find(database) ?? throw new SqlError(911, $"Database '{database}' does not exist. Make sure that the name is entered correctly.");
        conn = new SqliteConnection($"Data Source={server.FileOf(Database)};Mode=ReadWrite;Pooling=False;Default Timeout=600");
        conn.Open();
        // getdate returns text in the form yyyy-MM-dd HH:mm:ss.fff here, whereas SQL Server's
        // GETDATE returns a datetime value.
        conn.CreateFunction("getdate", () => DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));
        conn.CreateFunction("len", (string s) => s?.TrimEnd(' ').Length);
        conn.CreateFunction("charindex", (string find, string s) => s == null || find == null ? (int?)null : s.IndexOf(find, StringComparison.OrdinalIgnoreCase) + 1);
        // Here only a start below 1 or past the end gives null. SQL Server's STUFF also returns
        // null for a negative length, which this does not do.
        conn.CreateFunction("stuff", (string s, long start, long length, string insert) =>
            s == null || start < 1 || start > s.Length ? null : s.Substring(0, (int)start - 1) + insert + s.Substring((int)Math.Min(s.Length, start - 1 + length)));
        Sql("CREATE TEMP TABLE sys_databases (name TEXT COLLATE NOCASE)");
        foreach (string other in server.Databases())
        {
            Sql("INSERT INTO temp.sys_databases VALUES ($name)", ("$name", other));
            if (!other.Equals(Database, StringComparison.OrdinalIgnoreCase))
                Sql($"ATTACH DATABASE $file AS [{other}]", ("$file", server.FileOf(other)));
        }
    }

    void Sql(string sql, params (string, object)[] parameters)
    {
        using var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        foreach (var (name, value) in parameters)
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        cmd.ExecuteNonQuery();
    }

    /// <summary>A pooled connection is handed on: back to the login database, nothing pending.</summary>
    public void Reset()
    {
        if (inTransaction)
            End(false);
        Open(loginDatabase);
    }

    public void Begin()
    {
        Refresh();
        Sql("BEGIN");
        inTransaction = true;
    }

    public void End(bool commit)
    {
        if (!inTransaction)
            return;
        Sql(commit ? "COMMIT" : "ROLLBACK");
        inTransaction = false;
    }

    /// <summary>Outside a transaction, takes in the databases created or dropped since the last look.</summary>
    void Refresh()
    {
        if (!inTransaction && generation != server.Generation)
            Open(server.Find(Database) != null ? Database : "master");
    }

    public void Dispose() => conn?.Dispose();

    public void ExecuteBatch(string sql, Dictionary<string, object> variables, IResultSink sink)
    {
        try
        {
            Refresh();
        }
        catch (SqlError e)
        {
            sink.Error(e.Number, 16, e.Message, 1);
            return;
        }
        var script = (TSqlScript)Parser.Parse(new StringReader(sql), out IList<ParseError> errors);
        if (errors.Count > 0)
        {
            sink.Error(102, 15, $"Incorrect syntax near line {errors[0].Line}: {errors[0].Message}", errors[0].Line);
            return;
        }
        foreach (TSqlBatch batch in script.Batches)
            foreach (TSqlStatement statement in batch.Statements)
                Run(statement, variables, sink);
    }

    void RunAll(IEnumerable<TSqlStatement> statements, Dictionary<string, object> variables, IResultSink sink)
    {
        foreach (TSqlStatement statement in statements)
            Run(statement, variables, sink);
    }

    void Run(TSqlStatement statement, Dictionary<string, object> variables, IResultSink sink)
    {
        try
        {
            switch (statement)
            {
                case UseStatement use:
                    string from = Database;
                    if (!use.DatabaseName.Value.Equals(Database, StringComparison.OrdinalIgnoreCase))
                    {
                        if (inTransaction)
                            throw new SqlError(226, "USE of another database is not allowed within a transaction here.");
                        Open(use.DatabaseName.Value);
                    }
                    sink.DatabaseChanged(from, Database);
                    break;
                // SQL Server refuses CREATE DATABASE inside a user transaction. Here it is carried
                // out at once, but the session attaches the new database only once it reopens
                // outside a transaction.
                case CreateDatabaseStatement create:
                    server.Create(create.DatabaseName.Value);
                    if (!inTransaction)
                        Open(Database);
                    break;
                // SQL Server refuses DROP DATABASE inside a user transaction, while this accepts
                // it there too.
                case DropDatabaseStatement drop:
                    foreach (Identifier name in drop.Databases)
                    {
                        if (drop.IsIfExists && server.Find(name.Value) == null)
                            continue;
                        if (name.Value.Equals(Database, StringComparison.OrdinalIgnoreCase))
                            throw new SqlError(3702, $"Cannot drop database \"{name.Value}\" because it is currently in use.");
                        if (!inTransaction)
                            Sql($"DETACH DATABASE [{server.Find(name.Value)}]");
                        server.Drop(name.Value);
                    }
                    if (!inTransaction)
                        Open(Database);
                    break;
                // ALTER DATABASE, SET options and PRINT are accepted and do nothing here. SQL
                // Server would change the database or session setting, or send PRINT's text as a
                // message.
                case AlterDatabaseStatement:
                case PredicateSetStatement:
                case PrintStatement:
                    break;
                case BeginEndBlockStatement block:
                    RunAll(block.StatementList.Statements, variables, sink);
                    break;
                case IfStatement test:
                    if (IsTrue(test.Predicate, test.FirstTokenIndex + 1, test.ThenStatement.FirstTokenIndex - 1, variables))
                        Run(test.ThenStatement, variables, sink);
                    else if (test.ElseStatement != null)
                        Run(test.ElseStatement, variables, sink);
                    break;
                case WhileStatement loop:
                    while (IsTrue(loop.Predicate, loop.FirstTokenIndex + 1, loop.Statement.FirstTokenIndex - 1, variables))
                        Run(loop.Statement, variables, sink);
                    break;
                case DeclareVariableStatement declare:
                    foreach (DeclareVariableElement element in declare.Declarations)
                        variables[element.VariableName.Value] = element.Value == null ? null : Evaluate(element.Value, variables);
                    break;
                case SetVariableStatement set:
                    variables[set.Variable.Name] = Evaluate(set.Expression, variables);
                    break;
                case SelectStatement select when select.QueryExpression is QuerySpecification query && query.SelectElements.All(e => e is SelectSetVariable):
                    Assign(query, variables);
                    break;
                case CreateProcedureStatement procedure:
                    string procedureName = procedure.ProcedureReference.Name.BaseIdentifier.Value;
                    if (Scalar("SELECT definition FROM main.sys_objects WHERE name = $name", variables, ("$name", procedureName)) != null)
                        throw new SqlError(2714, $"There is already an object named '{procedureName}' in the database.");
                    Sql("INSERT INTO main.sys_objects (name, type, definition) VALUES ($name, 'P', $text)", ("$name", procedureName), ("$text", Text(procedure)));
                    break;
                case DropProcedureStatement dropProcedure:
                    foreach (SchemaObjectName name in dropProcedure.Objects)
                    {
                        if (Scalar("SELECT definition FROM main.sys_objects WHERE name = $name", variables, ("$name", name.BaseIdentifier.Value)) == null && !dropProcedure.IsIfExists)
                            throw new SqlError(3701, $"Cannot drop the procedure '{name.BaseIdentifier.Value}', because it does not exist or you do not have permission.");
                        Sql("DELETE FROM main.sys_objects WHERE name = $name", ("$name", name.BaseIdentifier.Value));
                    }
                    break;
                case ExecuteStatement execute:
                    Call(execute, variables, sink);
                    break;
                default:
                    Execute(Translate(statement, variables), variables, sink);
                    break;
            }
        }
        catch (SqlError e)
        {
            sink.Error(e.Number, 16, e.Message, statement.StartLine);
        }
        catch (SqliteException e)
        {
            // Any other SQLite error is reported as number 50000 with SQLite's own message, not
            // with the number SQL Server would give, and every error gets severity 16.
            sink.Error(e.Message.Contains("no such table") ? 208 : 50000, 16, e.Message, statement.StartLine);
        }
    }

    /// <summary>Tests a condition, read from the tokens between its keyword and its statement (EXISTS among them).</summary>
    bool IsTrue(BooleanExpression predicate, int first, int last, Dictionary<string, object> variables)
    {
        string condition = new Translator(this, variables).Translate(predicate, first, last);
        return Convert.ToInt64(Scalar($"SELECT CASE WHEN {condition} THEN 1 ELSE 0 END", variables)) == 1;
    }

    static string Text(TSqlFragment fragment)
    {
        var text = new StringBuilder();
        for (int i = fragment.FirstTokenIndex; i <= fragment.LastTokenIndex; i++)
            text.Append(fragment.ScriptTokenStream[i].Text);
        return text.ToString();
    }

    void Call(ExecuteStatement execute, Dictionary<string, object> variables, IResultSink sink)
    {
        var reference = (ExecutableProcedureReference)execute.ExecuteSpecification.ExecutableEntity;
        string name = reference.ProcedureReference.ProcedureReference.Name.BaseIdentifier.Value;
        string definition = (string)Scalar("SELECT definition FROM main.sys_objects WHERE name = $name AND type = 'P'", variables, ("$name", name))
            ?? throw new SqlError(2812, $"Could not find stored procedure '{name}'.");
        var procedure = (CreateProcedureStatement)((TSqlScript)Parser.Parse(new StringReader(definition), out _)).Batches[0].Statements[0];
        var scope = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        // A parameter without a default starts as null, so a call that leaves it out runs with
        // null. SQL Server stops such a call with error 201.
        foreach (ProcedureParameter parameter in procedure.Parameters)
            scope[parameter.VariableName.Value] = parameter.Value == null ? null : Evaluate(parameter.Value, scope);
        for (int i = 0; i < reference.Parameters.Count; i++)
        {
            ExecuteParameter argument = reference.Parameters[i];
            string target = argument.Variable?.Name ?? (i < procedure.Parameters.Count ? procedure.Parameters[i].VariableName.Value
                : throw new SqlError(8144, $"Procedure or function {name} has too many arguments specified."));
            scope[target] = Evaluate(argument.ParameterValue, variables);
        }
        RunAll(procedure.StatementList.Statements, scope, sink);
    }

    void Assign(QuerySpecification query, Dictionary<string, object> variables)
    {
        var translator = new Translator(this, variables);
        foreach (SelectSetVariable element in query.SelectElements.Cast<SelectSetVariable>())
            translator.Drop(element.FirstTokenIndex, element.Expression.FirstTokenIndex - 1);
        using var cmd = Command(translator.Translate(query), variables);
        using var reader = cmd.ExecuteReader();
        if (reader.Read())
            for (int i = 0; i < query.SelectElements.Count; i++)
                variables[((SelectSetVariable)query.SelectElements[i]).Variable.Name] = reader.IsDBNull(i) ? null : reader.GetValue(i);
    }

    object Evaluate(ScalarExpression expression, Dictionary<string, object> variables)
    {
        return expression switch
        {
            VariableReference v => variables.TryGetValue(v.Name, out object value) ? value : throw new SqlError(137, $"Must declare the scalar variable \"{v.Name}\"."),
            _ => Scalar("SELECT " + Translate(expression, variables), variables),
        };
    }

    string Translate(TSqlFragment fragment, Dictionary<string, object> variables) => new Translator(this, variables).Translate(fragment);

    /// <summary>How this session names a database in SQLite: main for its own, else the attached name.</summary>
    public string SchemaOf(string database)
    {
        string found = server.Find(database) ?? throw new SqlError(911, $"Database '{database}' does not exist. Make sure that the name is entered correctly.");
        return found.Equals(Database, StringComparison.OrdinalIgnoreCase) ? "main" : $"[{found}]";
    }

    SqliteCommand Command(string sql, Dictionary<string, object> variables, params (string, object)[] parameters)
    {
        var cmd = conn.CreateCommand();
        cmd.CommandText = sql;
        cmd.CommandTimeout = 0;
        foreach (var (name, value) in parameters)
            cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        foreach (var (name, value) in variables)
            if (sql.Contains(name, StringComparison.OrdinalIgnoreCase))
                cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        return cmd;
    }

    object Scalar(string sql, Dictionary<string, object> variables, params (string, object)[] parameters)
    {
        using var cmd = Command(sql, variables, parameters);
        object value = cmd.ExecuteScalar();
        return value is DBNull ? null : value;
    }

    void Execute(string sql, Dictionary<string, object> variables, IResultSink sink)
    {
        using var cmd = Command(sql, variables);
        using var reader = cmd.ExecuteReader();
        if (reader.FieldCount == 0)
        {
            sink.RowsAffected(reader.RecordsAffected);
            return;
        }
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            for (int i = 0; i < row.Length; i++)
                row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            rows.Add(row);
        }
        var columns = new List<ResultColumn>();
        for (int i = 0; i < reader.FieldCount; i++)
        {
            string declared = reader.GetDataTypeName(i).ToLowerInvariant();
            var values = rows.Select(r => r[i]).Where(v => v != null).ToList();
            ColumnKind kind = values.Count == 0
                ? (declared.Contains("int") ? ColumnKind.Integer : declared == "bit" ? ColumnKind.Bit : ColumnKind.Text)
                : values.All(v => v is long) ? (declared == "bit" ? ColumnKind.Bit : ColumnKind.Integer)
                : values.All(v => v is long || v is double) ? ColumnKind.Float : ColumnKind.Text;
            columns.Add(new ResultColumn(reader.GetName(i), kind));
        }
        sink.ResultSet(columns, rows);
    }
}

/// <summary>Rewrites one T-SQL fragment, token by token, into SQL that SQLite runs the same way.</summary>
sealed class Translator : TSqlFragmentVisitor
{
    static readonly SqlDataTypeOption[] CharacterTypes = { SqlDataTypeOption.Char, SqlDataTypeOption.VarChar, SqlDataTypeOption.NChar, SqlDataTypeOption.NVarChar, SqlDataTypeOption.Text, SqlDataTypeOption.NText };
    static readonly string[] StringFunctions = { "CONCAT", "SUBSTRING", "LEFT", "RIGHT", "LTRIM", "RTRIM", "UPPER", "LOWER", "REPLACE", "STUFF" };
    readonly Session session;
    readonly Dictionary<string, object> variables;
    readonly Dictionary<int, string> replaced = new Dictionary<int, string>();
    readonly Dictionary<int, string> before = new Dictionary<int, string>();
    readonly Dictionary<int, string> after = new Dictionary<int, string>();
    IList<TSqlParserToken> tokens;

    public Translator(Session session, Dictionary<string, object> variables)
    {
        this.session = session;
        this.variables = variables;
    }

    public void Drop(int first, int last) => Replace(first, last, "");

    void Replace(int first, int last, string text)
    {
        replaced[first] = text;
        for (int i = first + 1; i <= last; i++)
            replaced[i] = "";
    }

    /// <summary>The fragment in SQLite's words; first and last widen it to the tokens around it.</summary>
    public string Translate(TSqlFragment fragment, int first = -1, int last = -1)
    {
        tokens = fragment.ScriptTokenStream;
        fragment.Accept(this);
        var sql = new StringBuilder();
        for (int i = first < 0 ? fragment.FirstTokenIndex : first; i <= (last < 0 ? fragment.LastTokenIndex : last); i++)
        {
            if (before.TryGetValue(i, out string prefix))
                sql.Append(prefix);
            if (replaced.TryGetValue(i, out string text))
                sql.Append(text);
            else
                sql.Append(tokens[i].TokenType switch
                {
                    TSqlTokenType.UnicodeStringLiteral => tokens[i].Text.Substring(1),
                    TSqlTokenType.QuotedIdentifier when tokens[i].Text.StartsWith("[") => "\"" + tokens[i].Text[1..^1].Replace("]]", "]").Replace("\"", "\"\"") + "\"",
                    _ => tokens[i].Text,
                });
            if (after.TryGetValue(i, out string suffix))
                sql.Append(suffix);
        }
        return sql.ToString();
    }

    public override void ExplicitVisit(SchemaObjectName name)
    {
        string schema = name.SchemaIdentifier?.Value;
        string table = name.BaseIdentifier.Value;
        string database = name.DatabaseIdentifier == null ? null : session.SchemaOf(name.DatabaseIdentifier.Value);
        if (string.Equals(schema, "sys", StringComparison.OrdinalIgnoreCase))
        {
            table = "sys_" + table;
            database ??= table == "sys_databases" ? "temp" : "main";
        }
        Replace(name.FirstTokenIndex, name.LastTokenIndex, (database == null ? "" : database + ".") + "\"" + table + "\"");
    }

    public override void ExplicitVisit(SqlDataTypeReference type)
    {
        // A type's name is no table's: only its parameters, such as max, are rewritten.
        foreach (Literal parameter in type.Parameters)
            parameter.Accept(this);
    }

    public override void ExplicitVisit(MaxLiteral max)
    {
        Replace(max.FirstTokenIndex, max.LastTokenIndex, "2147483647");
    }

    public override void ExplicitVisit(ColumnDefinition column)
    {
        // SQLite's NOCASE folds only the ASCII letters A to Z. SQL Server's case-insensitive
        // collations fold other letters too, so É and é compare as different here but as equal
        // there.
        if (column.IdentityOptions != null)
        {
            // IDENTITY's seed and increment are dropped. The column becomes SQLite's autoincrement
            // rowid, numbered from 1 upward, and also the table's primary key, which SQL Server
            // does not make it.
            Replace(column.DataType.FirstTokenIndex, column.DataType.LastTokenIndex, "INTEGER");
            Replace(column.IdentityOptions.FirstTokenIndex, column.IdentityOptions.LastTokenIndex, "PRIMARY KEY AUTOINCREMENT");
        }
        else if (column.Collation == null && column.DataType is SqlDataTypeReference type && CharacterTypes.Contains(type.SqlDataTypeOption))
        {
            // SQL Server's default collation compares text without regard to case.
            after[column.DataType.LastTokenIndex] = " COLLATE NOCASE";
        }
        base.ExplicitVisit(column);
    }

    public override void ExplicitVisit(BinaryExpression expression)
    {
        if (expression.BinaryExpressionType == BinaryExpressionType.Add && (IsText(expression.FirstExpression) || IsText(expression.SecondExpression)))
        {
            for (int i = expression.FirstExpression.LastTokenIndex + 1; i < expression.SecondExpression.FirstTokenIndex; i++)
                if (tokens[i].TokenType == TSqlTokenType.Plus)
                    replaced[i] = "||";
        }
        base.ExplicitVisit(expression);
    }

    public override void ExplicitVisit(FunctionCall call)
    {
        switch (call.FunctionName.Value.ToUpperInvariant())
        {
            case "ISNULL":
                replaced[call.FunctionName.FirstTokenIndex] = "IFNULL";
                break;
            case "OBJECT_ID" when call.Parameters.Count == 1 && call.Parameters[0] is StringLiteral literal:
                string name = literal.Value.Split('.').Last().Trim('[', ']').Replace("'", "''");
                // OBJECT_ID here looks only in the current database's sys_objects, where CREATE
                // PROCEDURE records procedures, and uses just the last dotted part of the name.
                // SQL Server's OBJECT_ID also finds tables, views and other objects and honours
                // the database and schema parts.
                Replace(call.FirstTokenIndex, call.LastTokenIndex, $"(SELECT object_id FROM main.sys_objects WHERE name = '{name}')");
                return;
        }
        base.ExplicitVisit(call);
    }

    public override void ExplicitVisit(QuerySpecification query)
    {
        if (query.ForClause is XmlForClause && query.SelectElements.Count == 1 && query.SelectElements[0] is SelectScalarExpression element)
        {
            // FOR XML PATH('') of one unnamed column runs its values together.
            int start = query.ForClause.FirstTokenIndex;
            while (tokens[start].TokenType != TSqlTokenType.For)
                start--;
            Drop(start, query.ForClause.LastTokenIndex);
            // group_concat does not escape &, < and > as FOR XML PATH('') does. SQLite also does
            // not promise the order in which the values are joined.
            before[element.FirstTokenIndex] = "group_concat(";
            after[element.LastTokenIndex] = ", '')";
        }
        base.ExplicitVisit(query);
    }

    bool IsText(ScalarExpression expression) => expression switch
    {
        StringLiteral => true,
        CastCall cast => cast.DataType is SqlDataTypeReference t && CharacterTypes.Contains(t.SqlDataTypeOption),
        ConvertCall convert => convert.DataType is SqlDataTypeReference t && CharacterTypes.Contains(t.SqlDataTypeOption),
        BinaryExpression { BinaryExpressionType: BinaryExpressionType.Add } b => IsText(b.FirstExpression) || IsText(b.SecondExpression),
        ParenthesisExpression p => IsText(p.Expression),
        FunctionCall f => StringFunctions.Contains(f.FunctionName.Value.ToUpperInvariant()),
        VariableReference v => variables.TryGetValue(v.Name, out object value) && value is string,
        _ => false,
    };
}

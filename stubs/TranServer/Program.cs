namespace TranServer { class Program { static void Main() {} } }

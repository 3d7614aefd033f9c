using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Exemplo
{
    /// <summary>
    /// Faz o papel do cliente COM: cria a classe pelo nome completo (como o ProgId), mantém a
    /// mesma instância e chama os membros da interface COM pelo nome, uma chamada por linha:
    /// membro TAB argumentos; um argumento @arquivo é trocado pelo texto do arquivo, e nele
    /// {campo@arquivo.xml} pelo texto do primeiro elemento campo de um XML que uma chamada anterior
    /// gravou (o número que o ERP leria do seu banco, como o protocolo de autorização).
    /// </summary>
    class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("uso: Exemplo.exe <seltaVik.NanoServicos|alleZo.NANO_Class> [arquivo-de-chamadas]");
                return 2;
            }

            Assembly.Load("seltaVik");
            Assembly.Load("alleZo");
            Type classe = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(args[0])).FirstOrDefault(t => t != null);
            if (classe == null)
            {
                Console.Error.WriteLine("classe não encontrada: " + args[0]);
                return 2;
            }
            object instancia = Activator.CreateInstance(classe);

            TextReader entrada = args.Length > 1 ? new StreamReader(args[1]) : Console.In;
            string linha;
            while ((linha = entrada.ReadLine()) != null)
            {
                if (linha.Trim().Length == 0 || linha.StartsWith("#"))
                    continue;
                string[] partes = linha.Split('\t');
                MethodInfo membro = classe.GetInterfaces().Select(i => i.GetMethod(partes[0])).FirstOrDefault(m => m != null);
                if (membro == null)
                {
                    Console.WriteLine(partes[0] + ": membro não encontrado");
                    continue;
                }
                ParameterInfo[] parametros = membro.GetParameters();
                object[] valores = new object[parametros.Length];
                for (int i = 0; i < parametros.Length; i++)
                {
                    string valor = i + 1 < partes.Length ? partes[i + 1] : "";
                    if (valor.StartsWith("@"))
                        valor = File.ReadAllText(valor.Substring(1));
                    valor = Regex.Replace(valor, @"\{(\w+)@([^{}]+)\}", m =>
                        XDocument.Parse(File.ReadAllText(m.Groups[2].Value)).Descendants().First(e => e.Name.LocalName == m.Groups[1].Value).Value);
                    valores[i] = Convert.ChangeType(valor, parametros[i].ParameterType);
                }
                Console.WriteLine(partes[0] + ": " + membro.Invoke(instancia, valores));
            }
            return 0;
        }
    }
}

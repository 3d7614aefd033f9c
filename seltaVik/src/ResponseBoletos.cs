/*
 * Target types for the settlement-by-day JSON, filled by Newtonsoft in Retorno.TratarJsonBoletos,
 * which matches property names without regard to case.
 */
using System;
using System.Collections.Generic;

namespace seltaVik
{
    public class ResponseBoletos
    {
        public List<BoletoItem> Items { get; set; }
        public bool HasNext { get; set; }
    }

    public class BoletoItem
    {
        public string Cooperativa { get; set; }
        public string CodigoBeneficiario { get; set; }
        public string CooperativaPostoBeneficiario { get; set; }
        public string NossoNumero { get; set; }
        public string SeuNumero { get; set; }
        public string TipoCarteira { get; set; }
        /// <summary>
        /// This field and the decimal fields below are non-nullable: a missing value gives the
        /// default, and a JSON null makes deserialization throw.
        /// </summary>
        public DateTime DataPagamento { get; set; }
        public decimal Valor { get; set; }
        public decimal ValorLiquidado { get; set; }
        public decimal JurosLiquido { get; set; }
        public decimal DescontoLiquido { get; set; }
        public decimal MultaLiquida { get; set; }
        public decimal AbatimentoLiquido { get; set; }
        public string TipoLiquidacao { get; set; }
    }
}

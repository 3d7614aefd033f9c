-- The ERP's own rows for exemplo/chamadas/banco.txt: a person, and a purchase waiting for its
-- supplier's NF-e.
INSERT INTO PESSOAS (PES_CODIGO, PES_NOMERAZAO) VALUES (1, 'Distribuidora de Ferragens Exemplo Ltda');
INSERT INTO TRANSACOES_COMPRAS (TRA_DOCUMENTO, TRA_DATA_ENTRADA, TRA_DOCUMENTO_EMITENTE) VALUES (501, '2026-01-12', '12345678000195');

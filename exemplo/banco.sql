-- The ERP's own rows for exemplo/chamadas/banco.txt: a person, and a purchase waiting for its
-- supplier's NF-e; for exemplo/chamadas/autorizacao.txt: a sale and a service order to invoice.
INSERT INTO PESSOAS (PES_CODIGO, PES_NOMERAZAO) VALUES (1, 'Distribuidora de Ferragens Exemplo Ltda');
INSERT INTO TRANSACOES_COMPRAS (TRA_DOCUMENTO, TRA_DATA_ENTRADA, TRA_DOCUMENTO_EMITENTE) VALUES (501, '2026-01-12', '12345678000195');
INSERT INTO TRANSACOES_VENDAS (TRA_DOCUMENTO) VALUES (601);
INSERT INTO TRANSACOES_OS (TRA_DOCUMENTO, TRA_NFE_MODELO) VALUES (602, '65');
-- For exemplo/chamadas/eventos.txt: a sale to invoice, correct and cancel, and its correction letter.
INSERT INTO TRANSACOES_VENDAS (TRA_DOCUMENTO) VALUES (801);
INSERT INTO CARTA_CORRECAO (CAR_CODIGO, CAR_TRANSACAO, CAR_ORIGEM, CAR_SEQUENCIA) VALUES (1, 801, 1, 1);

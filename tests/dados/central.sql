-- Linhas de teste do banco central (carregadas por ambiente.sh depois de alleZo/sql/central.sql).
INSERT INTO EMPRESAS (CNPJ, RAZAO_SOCIAL, SITUACAO) VALUES ('11222333000181', 'EMPRESA BLOQUEADA LTDA', 2);
INSERT INTO IBPT VALUES
('01012100', '', '0', 'Cavalos reprodutores de raça pura', '13.45', '15.45', '18.00', '0.00', '2026-01-01', '2026-12-31', '26.1.A', 'IBPT'),
('22021000', '', '0', 'Águas minerais com adição de açúcar', '22.30', '27.30', '25.00', '0.00', '2026-01-01', '2026-12-31', '26.1.A', 'IBPT'),
('84713012', '', '0', 'Computadores portáteis', '14.02', '18.05', '12.00', '0.00', '2026-01-01', '2026-12-31', '26.1.A', 'IBPT');
INSERT INTO CEST VALUES
('0300700', '22021000', 'Águas minerais, potáveis ou naturais, gasosas ou não, com adição de açúcar'),
('2104400', '84713012', 'Computadores portáteis');

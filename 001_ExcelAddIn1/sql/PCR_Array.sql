-- Schema of the pathway database that Control/Pathway_proto.xaml.cs reads (Database=PCR_Array).
-- pathway: "<catalogue>_<Human|Mouse|Rat>_<name>"; geneList: the genes as an R list, c("A", "B").
CREATE DATABASE IF NOT EXISTS PCR_Array;
USE PCR_Array;

CREATE TABLE IF NOT EXISTS PCR_Human (pathway VARCHAR(255), geneList TEXT);
CREATE TABLE IF NOT EXISTS PCR_Mouse (pathway VARCHAR(255), geneList TEXT);
CREATE TABLE IF NOT EXISTS PCR_Rat (pathway VARCHAR(255), geneList TEXT);
